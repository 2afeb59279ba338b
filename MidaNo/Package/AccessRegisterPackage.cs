/*
 * Register package for access devices: the manufacturer check follows the ValidAccess setting, and
 * a newly added device gets its setup requests queued.
 */
using SysaniaCommon;
using NormeTec;
using MidaNo.Request;
using ZenteRia.Config;

namespace MidaNo.Package
{
    /// <summary>
    /// 门禁控制器注册包
    /// </summary>
    public class AccessRegisterPackage:RegisterPackage
    {
        public AccessRegisterPackage(byte[] buffer,bool checkManufacturerCode)
            : base(buffer,checkManufacturerCode)
        {
            this.deviceType = DeviceType.AccessDevice;
        }

        protected override void addNewDevice(DEVICE_CONFIGURATION config)
        {
            base.addNewDevice(config);
            // Requests are queued only when the base created the device, meaning the insert and
            // the re-read both succeeded.
            if (this.currentDevice != null)
                addNewRequest();

        } 
        protected override bool validManufacturer
        {
            get
            {
                return AppConfig.Instance.ValidAccess;
            }
        }

        /// <summary>
        /// Queued in this order: DownLoadTimeGroupRequest, ReadingBackRequest,
        /// SendAccessPriRequest, SendPriGroupRequest, and AccessRequestFinishedRequest last. The
        /// method is overridable.
        /// </summary>
        protected virtual void addNewRequest()
        {
            currentDevice.addRequest(new DownLoadTimeGroupRequest(currentDevice));
            this.currentDevice.addRequest(new ReadingBackRequest(currentDevice));
            this.currentDevice.addRequest(new SendAccessPriRequest(currentDevice));
            this.currentDevice.addRequest(new SendPriGroupRequest(currentDevice));
            this.currentDevice.addRequest(new AccessRequestFinishedRequest(currentDevice));
        }
        
        protected override void doTesting()
        {
        }
    }
}
