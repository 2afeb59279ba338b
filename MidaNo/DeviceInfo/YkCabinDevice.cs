/*
 * A device record whose constructor only sets its type to YKCabinController.
 */
namespace MidaNo.DeviceInfo
{
    /// <summary>
    /// YK 机芯柜（dt=18），仅作为设备记录
    /// </summary>
    public class YkCabinDevice : DeviceBase
    {
        public YkCabinDevice()
        {
            deviceType = DeviceType.YKCabinController;
        }
    }
}
