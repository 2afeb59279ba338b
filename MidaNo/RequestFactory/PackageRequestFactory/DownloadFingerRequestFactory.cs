/*
 * Sends one finger template to the devices that need it. The employee id wi and the finger index
 * fi are fixed by the constructor. handleFactory asks FingerDataHelper to fill the target device
 * ids, and getRequest asks it for each device's finger requests.
 */
using MidaNo.Request;
using System.Collections.Generic;

namespace MidaNo.RequestFactory.PackageRequestFactory
{
    public class DownloadFingerRequestFactory : PackageRequestFactoryBase
    {
        private FingerDataHelper helper = new FingerDataHelper();
        public DownloadFingerRequestFactory(int wi, byte fi)
        {
            this.wi = wi;
            this.fi = fi;
        }
        public override string FactoryName
        {
            get { return "下载指纹"; }
        }
        /// <summary>
        /// Fills requestIDList through the helper. This runs before getRequest is called per
        /// device.
        /// </summary>
        public override void handleFactory()
        {
            helper.getFingerRequestdevID(requestIDList, wi, fi);
        }
        /// <summary>
        /// Returns whatever the helper adds. This may be an empty list.
        /// </summary>
        public override List<ControllerRequestBase> getRequest(DeviceBase device)
        {
            List<ControllerRequestBase> requestList = new List<ControllerRequestBase>();
            helper.getFingerRequest(requestList, device, wi, fi);
            return requestList;
        }
        public int wi { get; private set; }
        public byte fi { get; private set; }
    }
}
