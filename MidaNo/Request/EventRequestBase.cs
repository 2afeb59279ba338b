/*
 * Abstract base for remote event requests; it only passes the device through.
 */
namespace MidaNo.Request
{
    /// <summary>
    /// 远程事件请求
    /// </summary>
    public abstract class EventRequestBase : RequestBase
    {
        public EventRequestBase(DeviceBase device)
            : base(device)
        {
        }
    }
}
