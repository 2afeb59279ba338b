/*
 * Asks the device to read a card number on one lane. It sends the lane as a single byte to the
 * card-read call and does not wait for a reply.
 */
using SysaniaCommon;
using ZenteRia.Config;

namespace MidaNo.Request
{
    public class FourGRemoteRecordCardRequest : ControllerRequestBase
    {
        public FourGRemoteRecordCardRequest(DeviceBase device)
            : base(device)
        {
            NeedAnswerRequest = false;
        }

        public override string RequestName
        {
            get
            {
                return string.Format("通道{0}请求读取卡号", Tunnel);
            }
        }

        /// <summary>
        /// Example: Tunnel 7 is sent as 2, and Tunnel 10 is sent as 5 rather than 0.
        /// </summary>
        public override int SendRequest(byte[] buffer)
        {
            // Lane numbers are reduced modulo 5. Because 5, 10 and 15 would become 0, they are
            // mapped to 5, the remote reader.
            int tunnel = Tunnel % 5; ;
            //5.10.15为远程
            if (Tunnel == 5 || Tunnel == 10 || Tunnel == 15)
            {
                tunnel = 5;
            }
            //读卡
            return ImportDll.GetCardId(buffer, (byte)tunnel);
        }

        public int Tunnel
        { get; set; }
    }
}
