/*
 * Turns an insert into tunnel_cmd into a real-time command for the device. handleFactory gets the
 * tunnel ID for an insert and looks up the tunnel to find its index. It reads CMD_TYPE from the
 * inserted values and adds one SendCmd with the tunnel ID, index, command byte and the message's
 * etm to requestList.
 */
using ZenteRia.Model.Message;
using ZenteRia.Model.RequestFactory;
using ZenteRia.NewAccess.Constant;
using ZenteRia.NewAccess.Model;
using ZenteRia.NewAccess.Package.Send;
using ZenteRia.NewAccess.RequestFactory;
using ZenteRia.NewAccess.Service;
using MidaNo.Message;

namespace MidaNo.RequestFactory.ClientRequestFactory.NewAccess.TunnelCmd
{
    /// <summary>
    /// 通道命令带电工厂
    /// </summary>
    public class TunnelCmdInsertRequestFactory : NewAccessUpdateRequestFactoryBase
    {
        public TunnelCmdInsertRequestFactory(InputSqlNoInqueryMessage message, SqlType sqlType = SqlType.None) : base(message)
        {
            this.sqlType = sqlType;
        }

        public SqlType sqlType { get; set; }

        #region 工厂名称
        public override string FactoryName
        {
            get
            {
                // The name is rebuilt on every read by calling getDeviceID and getDeviceStr.
                return "通道命令" + " : " + getDeviceID() + "  " + getDeviceStr();
            }
        }



        #endregion
        #region 处理更新的数据表名称
        protected override string tableName
        {
            get { return "tunnel_cmd"; }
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

            int tunnelId = getTunnelId(SqlType.Insert);

            // A tunnel ID of 0 or below adds no request.
            if (tunnelId > 0)
            {
                // If the tunnel is not found, the command is still sent, with index -1.
                int tunnelIndex = -1;

                AccessTunnel tunnelModel = AccessTunnelService.Instance.getById(tunnelId);

                if (tunnelModel != null)
                {
                    tunnelIndex = tunnelModel.tunnelIndex;
                }


                // byte.Parse throws unless CMD_TYPE is a whole number from 0 to 255.
                string cmdType = getParmsValue("CMD_TYPE");

                // 创建普通指令 发送
                requestList.Add(new SendCmd(tunnelId, tunnelIndex, byte.Parse(cmdType), messgae.getEmt()));
            }

        }
    }
}
