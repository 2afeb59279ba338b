/*
 * Status query for a cabin device.
 */
namespace MidaNo.Request
{
    /// <summary>
    /// 获取设备状态请求
    /// </summary>
    public class GetDeviceStatusRequest : CabinDeviceRequestBase
    {

        /// <summary>
        /// 获取设备状态请求
        /// </summary>
        /// <param name="device"></param>
        public GetDeviceStatusRequest(DeviceBase device)
            : base(device)
        {
        }

        #region ControllerRequestBase 成员

        public override string RequestName
        {
            get
            {
                return "获取状态";
            }
        }


        /// <summary>
        /// Encodes a QUERYPARAM_COMMAND (0xA0) control packet through the native SendControl. The
        /// length is returned directly and not stored in sendBackLength.
        /// </summary>
        public override int SendRequest(byte[] buffer)
        {
            return ImportDll.SendControl(buffer, (int)OperationType.QUERYPARAM_COMMAND, 10, 170, 170);
        }

        #endregion
    }
}
