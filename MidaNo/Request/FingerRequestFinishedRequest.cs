/*
 * Handles the end of a finger request by setting ack to 0 on the fingerrequest rows matching the
 * controller's di and this tunnel, then returning the inherited reply length.
 */
namespace MidaNo.Request
{
    /// <summary>
    /// 数据传输完成。
    /// </summary>
    public class FingerRequestFinishedRequest : FingerRequest
    {
        /// <summary>
        /// 构造函数。
        /// </summary>
        public FingerRequestFinishedRequest(DeviceBase device, int tun) : base(device,tun)
        {
        }

        public override string RequestName
        {
            get { return "指纹请求完成"; }
        }

        /// <summary>
        /// 收到请求后，更新请求的应答状态并返回数据长度。
        /// </summary>
        public override int SendRequest(byte[] buffer)
        {
            // Placeholders are out of order: {0} is controller.di, {1} is the literal 0 for ack,
            // {2} is Tunnel.
            localDataBase.localRequestOk(string.Format("update fingerrequest set ack={1} where di={0} and ti={2}", controller.di, 0, Tunnel), null);
            // The buffer is neither read nor written here.
            return sendBackLength;
        }
    }
}
