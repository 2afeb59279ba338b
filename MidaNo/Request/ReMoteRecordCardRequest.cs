
/*
 * Event request that carries the tunnel number the remote card read refers to.
 */
namespace MidaNo.Request
{
    /// <summary>
    /// 远程读头消息记录请求
    /// </summary>
    public class RemoteRecordCardRequest : EventRequestBase
    {
        public int Tunnel { get; set; }

        public RemoteRecordCardRequest(DeviceBase device) : base(device)
        {
        }
    }
}
