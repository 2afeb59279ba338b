/*
 * Declares a delete operation on the access_tunnel table with the tunnel device request type. The
 * input SQL message goes to the base class, and the SQL type is kept in a field.
 */
using ZenteRia.Model.Message;
using ZenteRia.Model.RequestFactory;
using ZenteRia.NewAccess.Constant;
using ZenteRia.NewAccess.RequestFactory;
using MidaNo.Message;

namespace MidaNo.RequestFactory.ClientRequestFactory.NewAccess.AccessTunnelOP
{
    public class AccessTunnelDeleteRequestFactory : NewAccessUpdateRequestFactoryBase
    {
        private SqlType sqlType;

        public AccessTunnelDeleteRequestFactory(InputSqlNoInqueryMessage message, SqlType sqlType) : base(message)
        {
            this.sqlType = sqlType;
        }

        public override string FactoryName
        {
            get
            {
                return "新门禁通道删除操作";
            }
        }

        protected override string tableName
        {
            get { return "access_tunnel"; }
        }

        public override DeviceRequestType reqyestType
        {
            get { return DeviceRequestType.AccessTunnel; }
        }

        /// <summary>
        /// Both handleFactory and extendTheProcessing have empty bodies, so this class adds only
        /// its name, table, request type and the flag below.
        /// </summary>
        public override void handleFactory()
        {
        }

        public override void extendTheProcessing()
        {
        }

        /// <summary>
        /// Always reports true for extended processing.
        /// </summary>
        public override bool isExtendTheProcessing()
        {
            return true;
        }
    }
}
