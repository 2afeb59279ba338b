/*
 * Clock synchronisation command for a device.
 */
namespace MidaNo.Request
{
    /// <summary>
    /// 设置设备时间
    /// </summary>
    public class SynTimeRequest : CommandRequest
    {
        public SynTimeRequest(DeviceBase device)
            : base(device)
        {
            // No answer is expected for this command.
            NeedAnswerRequest = false;
        }

        #region ControllerRequestBase 成员

        public override string RequestName
        {
            get { return "校时"; }
        }

        public override int SendRequest(byte[] buffer)
        {
            // The native library writes the time packet into buffer; the length is also stored in
            // sendBackLength.
            sendBackLength = ImportDll.SendTimer(buffer);
            return sendBackLength;
        }

        #endregion
    }
}
