/*
 * Turns an insert into TUNNEL_COPY_FINGER into a real-time command for the device. handleFactory
 * gets the tunnel ID for an insert and reads CMD_TYPE from the inserted values. It then adds one
 * SendCmd with that tunnel, the command byte and the message's etm to requestList.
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

namespace MidaNo.RequestFactory.ClientRequestFactory.NewAccess.TunnelCopyFinger
{
    /// <summary>
    /// 复制指纹命令带电工厂
    /// </summary>
    public class TunnelCopyFingerInsertRequestFactory : NewAccessUpdateRequestFactoryBase
    {
        SqlType sqlType;
        public TunnelCopyFingerInsertRequestFactory(InputSqlNoInqueryMessage message) : base(message)
        {
        }

        #region 工厂名称
        public override string FactoryName
        {
            get
            {
                return "复制指纹命令";
            }
        }



        #endregion
        #region 处理更新的数据表名称
        protected override string tableName
        {
            get { return "TUNNEL_COPY_FINGER"; }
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

            // A tunnel ID of 0 or below adds nothing. Unlike the tunnel_cmd insert, no tunnel
            // index is looked up, so the SendCmd overload without an index is used. byte.Parse
            // throws for a CMD_TYPE outside 0 to 255.
            if (tunnelId > 0)
            {
                string cmdType = getParmsValue("CMD_TYPE");

                // 创建普通指令 发送
                requestList.Add(new SendCmd(tunnelId, byte.Parse(cmdType), messgae.getEmt()));
            }

        }
    }
}
