/*
 * Holds a logged-in client's uid and TCP connection. Setting the connection also stores the remote
 * endpoint's address as the client IP.
 */
using System.Net;
using System.Net.Sockets;

namespace FenroRia
{
    /// <summary>
    /// 已登录的客户端
    /// </summary>
    public class ClientInfo
    {
        private TcpClient tcpClient;

        public int Uid { get; set; }

        public TcpClient client
        {
            get { return tcpClient; }
            set
            {
                tcpClient = value;
                // The value must be non-null and connected with an IP remote endpoint, or this
                // cast fails; ip changes only here.
                ip = ((IPEndPoint)value.Client.RemoteEndPoint).Address.ToString();
            }
        }

        /// <summary>
        /// 客户端IP（取自连接的远端地址）
        /// </summary>
        public string ip { get; private set; }
    }
}
