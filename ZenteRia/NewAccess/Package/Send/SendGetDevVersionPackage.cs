/*
 * Asks the door device on the given tunnel for its version information, tagged as
 * GetDevVersionAck. Both constructors set only the tunnel and emt, and the packet gets no body of
 * its own.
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
    /// 上传门禁设备的版本信息
    /// </summary>
    public class SendGetDevVersionPackage : SendTunnelPackage
    {
        public SendGetDevVersionPackage(int targetTunneId, long emt)
            : base(targetTunneId, emt)
        {
        }
        /// <summary>
        /// A non-numeric "tunnelID" makes int.Parse throw before the object exists.
        /// </summary>
        public SendGetDevVersionPackage(InputNonSqlMessage message, long emt)
            : base(int.Parse(message.Parms["tunnelID"].ToString()), emt)
        {
            // The message is only kept on the property; nothing in this class reads it when
            // building the packet.
            this.message = message;
        }

        public InputNonSqlMessage message
        {
            get;
            set;
        }
        public override string packageName
        {
            get { return "上传门禁设备版本信息"; }
        }

        public override PackageType packType
        {
            // The request carries no body; only the header and CRC footer are sent.
            get { return PackageType.GetDevVersionAck; }
        }
    }
}
