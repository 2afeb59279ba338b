/*
 * Sends a tunnel's password data to its device after a tunnel_password row changes. handleFactory
 * resolves the tunnel ID using the SQL type given at construction. When that ID is positive, it
 * adds one SendPwd for that tunnel to requestList.
 */
using SysaniaCommon;
using ZenteRia.Model.Message;
using ZenteRia.Model.RequestFactory;
using ZenteRia.NewAccess.Constant;
using ZenteRia.NewAccess.Model;
using ZenteRia.NewAccess.Package.Send;
using ZenteRia.NewAccess.RequestFactory;
using ZenteRia.NewAccess.Service;
using MidaNo.Message;

namespace MidaNo.RequestFactory.ClientRequestFactory.NewAccess.TunnelPassword
{
    /// <summary>
    /// tunnel_password 表数据更新带电消息 由于不在APP打开的方式也需要向设备发送 所以不再走APP直接请求的方式发送
    /// </summary>
    public class TunnelPasswordUpdateRequestFactory : NewAccessUpdateRequestFactoryBase
    {
        /// <summary>
        /// Holds the SQL type from the handler, so that handleFactory asks getTunnelId for the same
        /// operation type that changed the row.
        /// </summary>
        SqlType sqlType;

        public TunnelPasswordUpdateRequestFactory(InputSqlNoInqueryMessage message, SqlType sqlType) : base(message)
        {
            this.sqlType = sqlType;
        }

        #region 工厂名称
        public override string FactoryName
        {
            get
            {
                return "通道密码";
            }
        }



        #endregion
        #region 处理更新的数据表名称
        protected override string tableName
        {
            get { return "tunnel_password"; }
        }
        #endregion
        #region 下行请求类型
        public override DeviceRequestType reqyestType
        {
            get { return DeviceRequestType.Real; }
        }
        #endregion

        public override void handleFactory()
        {
            //通道密码是一门一个 所以数据修改后 生成指令
            int tunnelId = getTunnelId(sqlType);

            // A tunnel ID of 0 or below adds no request. Each positive ID yields exactly one
            // SendPwd, whatever else changed in the row.
            if (tunnelId > 0)
            {
                requestList.Add(new SendPwd(tunnelId, 0));
            }


        }
    }
}
