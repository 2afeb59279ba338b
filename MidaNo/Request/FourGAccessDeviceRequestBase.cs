/*
 * Gives FourGAccess requests a typed view of their controller: fourGAccessDev casts it to
 * FourGAccessDevice and yields null for any other type.
 */
using SysaniaCommon;
using ZenteRia.Config;

namespace MidaNo.Request
{
    public class FourGAccessDeviceRequestBase : AccessDeviceRequestBase//四代设备请求
    {
        public FourGAccessDeviceRequestBase(DeviceBase device)
            : base(device)
        {
        }

        public FourGAccessDevice fourGAccessDev
        {
            get
            {
                return controller as FourGAccessDevice;
            }
        }
    }
}
