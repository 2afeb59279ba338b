/*
 * Confirms a clear-device-info reply and calls handleRequest only when two things hold: the
 * current request is a ClearDeviceInfoRequest, and the native check accepts the buffer for that
 * request's tuunel. Otherwise the reply is ignored.
 */
using MidaNo.ControllerRequest.AccessDevice.FourG;

namespace MidaNo.Package
{
    public class ClearInfoPackage: AccessPackage
    {
        public ClearInfoPackage(byte[] buffer)
            : base(buffer) 
        { }
        protected override void handlePackage()
        {
            ClearDeviceInfoRequest cirr = currentDevice.getCurrentRequest(false) as ClearDeviceInfoRequest;
            if (cirr != null && ImportDll.Clear4GAccessDeviceInfoOk(buffer,cirr.tuunel))
            {
                handleRequest();
            }
        }
    }
}
