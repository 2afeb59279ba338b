/*
 * Checks IPCameraManagement.Instance.init against the static IPIntercomSettings it reads. With a
 * free port, init must succeed with no error and give its server the saved timeout, terminals and
 * clients. With a port already held, it must return false and report that port. Both tests write
 * the same statics and singleton.
 */
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using Xunit;
using ZenteRia.IPCamera;

namespace ZenteRia.Tests
{
    public class IPCameraTests
    {
        private static int FreePort()
        {
            // Port 0 lets the system pick an unused port, and the listener is stopped at once so
            // init can bind that port.
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        [Fact]
        public void InitStartsTheIntercomServerWithWhatTheDialogsSaved()
        {
            int port = FreePort();
            IPIntercomSettings.port = port;
            IPIntercomSettings.callTimeout = 45;
            IPIntercomSettings.terminals = new List<string[]> { new[] { "1", "大堂门口机", "127.0.0.1" }, new[] { "2", "金库门口机", "127.0.0.2" } };
            IPIntercomSettings.clients = new List<string[]> { new[] { "7", "值班员", "2" } };

            string error = null;
            Assert.True(IPCameraManagement.Instance.init(e => error = e));
            Assert.Null(error);
            var server = IPCameraManagement.Instance.server;
            Assert.Equal(45, server.CallTimeout);
            Assert.Equal(new[] { "2", "金库门口机", "127.0.0.2" }, server.Terminals[1]);
            Assert.Equal(new[] { "7", "值班员", "2" }, Assert.Single(server.Clients));
            // A successful connect shows that the server listens on the configured port.
            using (var c = new TcpClient())
                c.Connect(IPAddress.Loopback, port);

            // A shorter list replaces the longer one.
            IPIntercomSettings.terminals = new List<string[]> { new[] { "3", "侧门", "127.0.0.3" } };
            Assert.Single(IPIntercomSettings.terminals);
        }

        [Fact]
        public void InitReportsATakenPortAndFails()
        {
            // This listener stays open until finally, so init's bind to the same port must fail.
            var taken = new TcpListener(IPAddress.Any, 0);
            taken.Start();
            try
            {
                IPIntercomSettings.port = ((IPEndPoint)taken.LocalEndpoint).Port;
                string error = null;
                Assert.False(IPCameraManagement.Instance.init(e => error = e));
                Assert.Contains(IPIntercomSettings.port.ToString(), error);
            }
            finally
            {
                taken.Stop();
            }
        }
    }
}
