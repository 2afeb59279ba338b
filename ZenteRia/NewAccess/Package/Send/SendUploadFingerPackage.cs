/*
 * Asks a device to upload fingerprint data with packet type GetFinger. Unlike the other
 * fingerprint requests, it does not override getSendDatas. The wi and message are only stored, and
 * building the packet is left entirely to the base class.
 */
using ZenteRia.Model.Message;
using ZenteRia.NewAccess.Constant;
using ZenteRia.NewAccess.Package.Send;
using System.Collections.Generic;

namespace ZenteRia.NewAccess.Package.Send
{
    /// <summary>
    /// 有密码的才有效
    /// 向个人指定的设备请求上传指纹
    /// </summary>
    public class SendUploadFingerPackage : SendTunnelPackage
    {
        /// <summary>
        /// The caller supplies wi directly here, and no lookup is made.
        /// </summary>
        public SendUploadFingerPackage(int wi, int srcTunneId, long emt)
            : base(srcTunneId, emt)
        {
            this.wi = wi;
        }

        public SendUploadFingerPackage(InputNonSqlMessage message, long emt)
            : base(
                int.Parse(message.Parms["tunnelID"].ToString()), emt)
        {
            // Wi is optional here and stays 0 when it is absent.
            if(((Dictionary<string,object>)message.Parms).ContainsKey("Wi"))
                this.wi = int.Parse(message.Parms["Wi"].ToString());
            this.message = message;
        }

        /// <summary>
        /// Stays 0 unless set by a constructor or a caller.
        /// </summary>
        public int wi
        {
            get;set;
         }
        public InputNonSqlMessage message
        {
            get;
            set;
        }

        public override string packageName
        {
            get { return "上传指纹"; }
        }

        public override PackageType packType
        {
            get { return PackageType.GetFinger; }
        }
    }
}
