/*
 * Tells a device to reconnect to another server, passing the stored address and port to
 * RedirectServerRequest.
 */
using MidaNo.Request;
using System.Collections.Generic;

namespace MidaNo.RequestFactory.PackageRequestFactory
{
    public class RedirectServerRequestFactory : PackageRequestFactoryBase
    {
        public string ipAddr = string.Empty;
        /// <summary>
        /// The constructor always overwrites this initial value, so 60110 only stays when 60110 is
        /// passed in.
        /// </summary>
        public int port = 60110;
        public RedirectServerRequestFactory(string ip, int port)
        {
            this.ipAddr = ip;
            this.port = port;
        }
        /// <summary>
        /// One request per device. Device selection is left to the base class.
        /// </summary>
        public override List<ControllerRequestBase> getRequest(DeviceBase device)
        {
            return new List<ControllerRequestBase> {
                new RedirectServerRequest(device, ipAddr, port)
            };
        }
        public override string FactoryName
        {
            get { return "重定义"; }
        }
    }
}
