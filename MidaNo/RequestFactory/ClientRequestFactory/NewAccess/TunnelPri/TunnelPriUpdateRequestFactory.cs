/*
 * Labels tunnel_pri changes for the shared update pipeline with a name, the table and the
 * Privilege request type. No handleFactory is overridden here, so the inherited logic builds the
 * requests. ManualSendPriSyncFactory lists requests of this type with listByRequestType and pushes
 * them when asked.
 */
using SysaniaCommon;
using ZenteRia.Model.Message;
using ZenteRia.Model.RequestFactory;
using ZenteRia.NewAccess.Constant;
using ZenteRia.NewAccess.Model;
using ZenteRia.NewAccess.RequestFactory;
using ZenteRia.NewAccess.Service;
using MidaNo.Message;

namespace MidaNo.RequestFactory.ClientRequestFactory.NewAccess.TunnelPri
{
    /// <summary>
    /// 通道权限下发工厂
    /// </summary>
    public class TunnelPriUpdateRequestFactory : NewAccessUpdateRequestFactoryBase
    {
        /// <summary>
        /// Kept from the handle, but no member of this class reads it.
        /// </summary>
        SqlType sqlType;
        public TunnelPriUpdateRequestFactory(InputSqlNoInqueryMessage message, SqlType sqlType) : base(message)
        {
            this.sqlType = sqlType;
        }

        #region 工厂名称
        public override string FactoryName
        {
            get
            {
                return "通道权限";
            }
        }



        #endregion
        #region 处理更新的数据表名称
        protected override string tableName
        {
            // This is the table name the factory reports for privilege changes.
            get { return "tunnel_pri"; }
        }
        #endregion
        #region 下行请求类型
        public override DeviceRequestType reqyestType
        {
            // Privilege routes the change into the privilege request queue, which
            // ManualSendPriSyncFactory also reads.
            get { return DeviceRequestType.Privilege; }
        }

        #endregion

       
    }
}
