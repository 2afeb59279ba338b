using System.Net.Sockets;

namespace ZenteRia.NewAccess.Network
{
    /// <summary>
    /// TCP监听状态
    /// </summary>
    public class TcpStatusObject
    {
        /// <summary>
        /// TCP客户端连接
        /// </summary>
        public TcpClient tcpClent;

        /// <summary>
        /// 报文头缓存大小
        /// </summary>
        public const int HeadBufferSize = 7;

        /// <summary>
        /// 包长缓存
        /// </summary>
        public byte[] headbuffer = new byte[HeadBufferSize];

        /// <summary>
        /// 包体缓存
        /// </summary>
        public byte[] bodybuffer;

        /// <summary>
        /// 包长
        /// </summary>
        public int length;

        /// <summary>
        /// Each status object owns a fresh TcpClient, so the socket exists before any connect call
        /// and connected reads false until a connection is made.
        /// </summary>
        public TcpStatusObject()
        {
            tcpClent = new TcpClient();
        }

        /// <summary>
        /// 网络客户端是否已经连接
        /// </summary>
        /// <value>
        /// <c>true</c> if 网络客户端是已经连接; otherwise, <c>false</c>.
        /// </value>
        public bool connected
        {
            // Reports the last known state of the socket from the most recent operation, not a
            // live probe of the peer.
            get { return tcpClent.Connected; }
        }
    }
}
