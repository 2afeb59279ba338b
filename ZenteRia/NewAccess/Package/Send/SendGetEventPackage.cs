/*
 * Asks the door device on a tunnel to sync its events with a GetEvent packet. Neither constructor
 * adds data, and getSendDatas passes straight to the base class. The result is one packet with no
 * body, and the stored message is not used for it.
 */
using System.Collections.Generic;
using ZenteRia.NewAccess.Constant;
using ZenteRia.NewAccess.Package.Send;
using ZenteRia.NewAccess.Package.Business;
using SysaniaCommon;
using ZenteRia.Model.Message;

namespace ZenteRia.NewAccess.Package.Send
{
    /// <summary>
    /// 请求同步通道事件
    /// </summary>
    public class SendGetEventPackage : SendTunnelPackage
    {
        public SendGetEventPackage(int srcTunneId, long emt)
            : base(srcTunneId, emt)
        {
        }

        /// <summary>
        /// Only "tunnelID" is read here; it must be present and numeric or the base call throws.
        /// </summary>
        public SendGetEventPackage(InputNonSqlMessage message, long emt)
            : base(
                int.Parse(message.Parms["tunnelID"].ToString())
                , emt)
        {
            // The message is stored for callers and plays no part in getSendDatas.
            this.message = message;
        }

        public InputNonSqlMessage message
        {
            get;
            set;
        }
        /// <summary>
        /// 获得发送的datas
        /// </summary>
        /// <returns></returns>
        public override List<byte[]> getSendDatas()
        {
            // Nothing is added to datas, so this sends one packet with an empty body.
            return base.getSendDatas();
        }
        public override string packageName
        {
            get { return "同步门禁设备事件"; }
        }

        public override PackageType packType
        {
            get { return PackageType.GetEvent; }
        }
    }
}
