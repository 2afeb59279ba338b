
/*
 * Sends a fixed control frame asking a cabin device for its parameters; no reply is awaited, so
 * the send result is the only outcome.
 */
namespace MidaNo.Request
{
    public class GetParmsRequest : CabinDeviceRequestBase
    {//发送
        public GetParmsRequest(DeviceBase device)
            : base(device)
        {
            NeedAnswerRequest = false;
        }

        public override string RequestName
        {
            get
            {
                return "获取参数";
            }
        }

        public override int SendRequest(byte[] buffer)
        {
            // Fixed control frame bytes; no reply is awaited.
            return ImportDll.SendControl(buffer, 0xa0, 0x05, 0xaa, 0xaa);
        }
    }
}
