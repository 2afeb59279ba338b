/*
 * Abstract base for command-type requests; it adds nothing to ControllerRequestBase.
 */
namespace MidaNo.Request
{
    /// <summary>
    /// 向控制器发出的命令类型
    /// </summary>
    public abstract class CommandRequest : ControllerRequestBase
    {
        public CommandRequest(DeviceBase device)
            : base(device)
        {
        }
    }
}
