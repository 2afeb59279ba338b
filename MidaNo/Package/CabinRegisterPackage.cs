/*
 * Register package for cabin devices: the manufacturer check follows the ValidCabin setting, and a
 * newly added device gets a GetParmsRequest queued once the base has created it.
 */
using SysaniaCommon;
using NormeTec;
using MidaNo.Request;
using ZenteRia.Config;

namespace MidaNo.Package
{
    public class CabinRegisterPackage : RegisterPackage
    {
        public CabinRegisterPackage(byte[] buffer, bool checkManufacturerCode)
            : base(buffer,checkManufacturerCode)
        {
            this.deviceType = DeviceType.CabinDevice;
        }

        protected override void addNewDevice(DEVICE_CONFIGURATION config)
        {
            base.addNewDevice(config);
            if (this.currentDevice != null)
            {
                this.currentDevice.addRequest(new GetParmsRequest(currentDevice));
            }
        }

        protected override bool validManufacturer
        {
            get
            {
                return AppConfig.Instance.ValidCabin;
            }
        }
    }
}
