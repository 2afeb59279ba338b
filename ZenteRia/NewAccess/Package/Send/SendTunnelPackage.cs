/*
 * Base for packages aimed at one tunnel. It holds the tunnel id, an optional device tunnel index,
 * device communication settings and the etm that identifies the command. Subclasses read these
 * fields when building bodies and when recording acknowledgements.
 */
using ZenteRia.NewAccess.Constant;
using ZenteRia.NewAccess.Package.Business;
using SysaniaCommon;

namespace ZenteRia.NewAccess.Package.Send
{
    public abstract class SendTunnelPackage : SendBase
    {
        /// <summary>
        /// tunnelIndex keeps its default of 0 with this constructor.
        /// </summary>
        public SendTunnelPackage(int tunnelId, long emt)
        {
            this.tunnelId = tunnelId;
            this.etm = emt;
        }


        public SendTunnelPackage(int tunnelId, int tunnelIndex, long emt)
        {
            this.tunnelId = tunnelId;
            this.tunnelIndex = tunnelIndex;
            this.etm = emt;
        }
        /// <summary>
        /// 目标通道
        /// </summary>
        public int tunnelId;
        /// <summary>
        /// 具体通讯的门禁设备的通道1~4
        /// </summary>
        public int tunnelIndex;

        /// <summary>
        /// 控制通讯模式
        /// </summary>
        public int communicationMode
        {
            get;
            set;
        }
        public string devSid
        {
            get;
            set;
        }
        public string devDid
        {
            get;
            set;
        }



        /// <summary>
        /// A value of 0 or less causes the overrides shown to skip recording an acknowledgement.
        /// </summary>
        public long etm
        {
            get;
            set;
        }



        /// <summary>
        /// The default does nothing, and subclasses that persist acknowledgements override it.
        /// </summary>
        public virtual void updateCmdAckTypeByEtm(AckType ack, long etm)
        {

        }
    }
}
