/*
 * Root of every request; it binds the request to one device.
 */
using NormeTec;


namespace MidaNo.Request
{
    /// <summary>
    /// 向控制器器发送的请求基类
    /// </summary>
    public abstract class RequestBase
    {
        public RequestBase(DeviceBase device)
        {
            controller = device;
        }

        /// <summary>
        /// The setter is private, so the target device is fixed once the constructor runs.
        /// </summary>
        public DeviceBase controller
        {
            get;
            private set;
        }
    }
}
