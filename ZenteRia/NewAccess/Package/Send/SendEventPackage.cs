/*
 * Asks a tunnel to upload its events with an UpEvent package. There is no getSendDatas override,
 * so the base sends one package with an empty body. The counters and eventCount are only stored
 * here, and the message is kept for whoever handles the reply.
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
    public class SendEventPackage : SendTunnelPackage
    {
        /// <summary>
        /// 当前包开始的顺序号
        /// </summary>
        public volatile int currentUpEventCount = 0;

        /// <summary>
        /// 一次同步的 数量
        /// </summary>
        public volatile int oneUpEventCount = 0;
        public SendEventPackage(int srcTunneId, long emt)
            : base(srcTunneId, emt)
        {
        }
        /// <summary>
        /// Parms must be a Dictionary&lt;string, object&gt;, or the cast throws before the base
        /// constructor runs.
        /// </summary>
        public SendEventPackage(InputNonSqlMessage message,long emt)
            : base(int.Parse(((Dictionary<string,object>)message.Parms)["tunnelID"].ToString()), emt)
        {
            this.message = message;
        }

        public InputNonSqlMessage message
        {
            get;
            set;
        }
        /// <summary>
        /// 门禁中剩余的记录
        /// </summary>
        public int eventCount
        {
            get;
            set;
        }
        public override string packageName
        {
            get { return "上传事件"; }
        }

        public override PackageType packType
        {
            get { return PackageType.UpEvent; }
        }
    }
}
