using ZenteRia.Cabin;
using SysaniaCommon;
using ZenteRia.Config;
using ZenteRia.Device;
using MidaNo.Answer;
using ZenteRia.Event;

namespace MidaNo.Request
{
    /// <summary>
    /// Base for cabin requests; cabDevice is null when the controller is not a CabinDevice.
    /// </summary>
    public abstract class CabinDeviceRequestBase : ControllerRequestBase
    {
        public CabinDeviceRequestBase(DeviceBase device)
            : base(device)
        {
        }

        public CabinDevice cabDevice
        {
            get
            {
                return controller as CabinDevice;
            }
        }
    }
}
