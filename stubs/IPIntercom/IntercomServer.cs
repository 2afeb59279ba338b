// Stand-in for the IP intercom server, the outside host that commands the intercom terminals (door
// and indoor units) and rings the people on duty; these machines lack it. It holds what
// ZenteRia.IPCamera.IPCameraManagement hands it and takes the service port (TCP, all interfaces)
// while it runs, so a port in use fails as the real server would. It speaks no protocol.
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;

namespace IPIntercom
{
    public class IntercomServer
    {
        private TcpListener listener;

        public int Port { get; private set; }
        public int CallTimeout { get; private set; }
        public List<string[]> Terminals { get; } = new List<string[]>();
        public List<string[]> Clients { get; } = new List<string[]>();

        public void AddTerminal(string no, string name, string ip) => Terminals.Add(new[] { no, name, ip });

        public void AddClient(string no, string name, string terminalNo) => Clients.Add(new[] { no, name, terminalNo });

        /// <summary>Throws SocketException when the port is taken.</summary>
        public void Start(int port, int callTimeout)
        {
            listener = new TcpListener(IPAddress.Any, port);
            listener.Start();
            Port = port;
            CallTimeout = callTimeout;
        }

        public void Stop() => listener?.Stop();
    }
}
