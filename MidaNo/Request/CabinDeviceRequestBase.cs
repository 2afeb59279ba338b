/*
 * Gives cabin requests a typed view of their controller: cabDevice casts the inherited controller
 * to CabinDevice and yields null for any other device type.
 */
using SysaniaCommon;
using ZenteRia.Config;

namespace MidaNo.Request
{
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
