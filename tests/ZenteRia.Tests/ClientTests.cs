/*
 * Runs the server end to end over loopback. ClientServer builds the device and client services
 * once for each test class and wires them to each other, and TestClient plays an operator client
 * that sends XML commands in length-prefixed frames. Devices register by sending a UDP packet to
 * the fixture's port. Tests on device events move queued device messages to the clients by calling
 * Relay. Because the fixture is shared, each test that registers a device uses its own identifier,
 * and each test that changes ClientList restores it.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using FenroRia;
using MidaNo;
using MidaNo.Request;
using SysaniaCommon;
using SysaniaCommon.Network;
using Xunit;
using NewAccessPackageType = ZenteRia.NewAccess.Constant.PackageType;

namespace ZenteRia.Tests
{
    /// <summary>
    /// The services created and joined as Main.startLoad does after the licence check (server info and
    /// event definitions loaded first), on free loopback ports.
    /// </summary>
    public class ClientServer : IDisposable
    {
        public readonly DeviceManagement Devices;
        public readonly ClientManagement Clients;
        /// <summary>
        /// Both ports are picked free at construction: TestClient connects to TcpPort, and
        /// RegisterDevice sends to UdpPort.
        /// </summary>
        public readonly int TcpPort, UdpPort;

        public ClientServer()
        {
            TestDatabase.Init();
            Assert.True(ZenteRia.Model.ServerInfo.Instance.loadServerInfo());
            ZenteRia.Model.Event.ReportInfoFactory.Instance.loadEventList();
            ZenteRia.Model.Event.SysaniaEvent.loadEventDefineInfoDic();
            // Binding to port 0 lets the OS pick a free port, and the listener stops at once so
            // ClientManagement can bind that port itself.
            var tcp = new TcpListener(IPAddress.Loopback, 0);
            tcp.Start();
            TcpPort = ((IPEndPoint)tcp.LocalEndpoint).Port;
            tcp.Stop();
            using (var udp = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
                UdpPort = ((IPEndPoint)udp.Client.LocalEndPoint).Port;

            Devices = new DeviceManagement(UdpPort);
            Clients = new ClientManagement(TcpPort);
            Assert.True(Devices.loadDeviceServices());
            Assert.True(Clients.loadClientServices());
            // Client requests go to the device side's handleRequest, and device messages go to
            // Clients.postMessage; both are wired only after the services have loaded.
            Clients.handleRequestAction = Devices.handleRequest;
            Devices.handleMessage = Clients.postMessage;
            // the device list is loaded by the UDP thread before it starts the offline timer
            Assert.True(SpinWait.SpinUntil(() => Devices.timer != null, 10000));
        }

        /// <summary>Main's 2 s timer: one device message to the clients.</summary>
        public void Relay()
        {
            // Waits up to 15 s for a queued device message, then posts exactly one, so a test that
            // needs one particular event calls this in a loop.
            Assert.True(SpinWait.SpinUntil(() => Devices.haveMessage, 15000));
            Clients.postMessage(Devices.getMessage());
        }

        public void Dispose()
        {
            // xUnit disposes a class fixture after the last test of its class, so the client
            // service runs for the whole class.
            Clients.clean();
        }
    }

    /// <summary>The operators' desktop client, played through NetworkStreamPlus.</summary>
    public class TestClient : IDisposable
    {
        private const string LoginSql = "select ui from usr where unm=:unm and psw=:psw";
        private readonly TcpClient tcp;
        private readonly NetworkStreamPlus stream;
        /// <summary>
        /// Incremented before use, so the first command carries RequestID 1.
        /// </summary>
        private int requestId;

        public TestClient(int port)
        {
            tcp = new TcpClient("127.0.0.1", port);
            stream = new NetworkStreamPlus(tcp.GetStream(), "sysaniaKey");
        }

        public void Send(string type, string sql, params string[] parms)
        {
            // Values go into the text unescaped, e.g. Send("T", "select 1", "ui=1") writes
            // <Command><RequestType>T</RequestType><RequestID>1</RequestID><Sql>select
            // 1</Sql><ui>1</ui></Command>.
            var text = new StringBuilder("<Command><RequestType>" + type + "</RequestType><RequestID>" + ++requestId
                + "</RequestID><Sql>" + sql + "</Sql>");
            foreach (string p in parms)
            {
                // Splits at the first '=' only, so "psw=a=b" gives <psw>a=b</psw>; a parm with no
                // '=' makes kv[1] throw.
                string[] kv = p.Split(new[] { '=' }, 2);
                text.Append("<" + kv[0] + ">" + kv[1] + "</" + kv[0] + ">");
            }
            stream.Write(text.Append("</Command>").ToString());
        }

        public void SendLogin(string password)
        {
            Send("请求登录", LoginSql, "unm=admin", "psw=" + EncodeAndDecode.createMD5(password));
        }

        /// <summary>The next message; throws when none comes within timeout ms.</summary>
        public string Read(int timeout = 10000)
        {
            // The timeout holds for each socket read inside NetworkStreamPlus.Read, not for the
            // whole message, and NetworkStream reports a timed-out read as an IOException.
            tcp.ReceiveTimeout = timeout;
            stream.Read(out string text);
            return text;
        }

        public string ReadUntil(string part)
        {
            string text;
            // Drops every message that lacks part and stops only when a single Read times out, so
            // it keeps waiting while other messages arrive.
            while (!(text = Read()).Contains(part))
            {
            }
            return text;
        }

        /// <summary>Logs in as admin and waits until the server counts this client as logged in.</summary>
        public void Login(ClientManagement clients)
        {
            SendLogin("admin");
            Assert.Contains("<Result>0</Result>", Read());
            // Skips the messages that follow the login reply up to the first 事件 one, so a test's
            // later reads start after them.
            ReadUntil("<RequestType>事件</RequestType>");
            EndPoint me = tcp.Client.LocalEndPoint;
            // The server sees this client's local endpoint as the remote endpoint of its
            // ClientInfo, which is how the entry is found in ClientList.
            Assert.True(SpinWait.SpinUntil(() => clients.ClientList.ToArray().Any(ci => me.Equals(ci.client.Client.RemoteEndPoint)), 5000));
        }

        public void Dispose()
        {
            tcp.Close();
        }
    }

    public class ClientTests : IClassFixture<ClientServer>
    {
        private readonly ClientServer server;

        public ClientTests(ClientServer server)
        {
            this.server = server;
        }

        /// <summary>An access controller registers over UDP, as a device playing through the codec stand-in.</summary>
        private DeviceBase RegisterDevice(long ident)
        {
            var config = new DEVICE_CONFIGURATION { DeviceName = "T" + ident, AutoPAddr = 1 };
            // The ident packed here is the key that getCurrentDevice uses below.
            byte[] packet = ImportDll.MakeRegister((byte)PackageType.DEVICE_REGISTER, (byte)DeviceType.AccessDevice, ident, 0, config);
            using (var device = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
            {
                device.Send(packet, packet.Length, new IPEndPoint(IPAddress.Loopback, server.UdpPort));
                device.Client.ReceiveTimeout = 10000;
                IPEndPoint from = null;
                Assert.NotEmpty(device.Receive(ref from));
            }
            DeviceBase dev = null;
            // dev keeps the last lookup, so the object returned is the one found Online.
            Assert.True(SpinWait.SpinUntil(() => (dev = server.Devices.getCurrentDevice(ident)) != null && dev.Online, 10000));
            return dev;
        }

        [Fact]
        public void AdminLoginGetsItsReplyThenTheRegionTree()
        {
            using (var client = new TestClient(server.TcpPort))
            {
                client.SendLogin("admin");
                string reply = client.Read();
                Assert.Contains("<RequestType>请求登录</RequestType>", reply);
                Assert.Contains("<Result>0</Result>", reply);
                // The region tree must be the very next message after the login reply.
                Assert.Contains("<RequestType>设备树</RequestType>", client.Read());
            }
        }

        [Fact]
        public void WrongPasswordIsRefusedAndLaterMessagesAreNotAnswered()
        {
            using (var client = new TestClient(server.TcpPort))
            {
                client.SendLogin("wrong");
                Assert.Contains("<Result>1</Result>", client.Read());
                client.Send("请求查询", "select ui from usr");
                // After a refused login the query gets no answer, so the 2 s read fails with an
                // IOException.
                Assert.Throws<IOException>(() => client.Read(2000));
            }
        }

        [Fact]
        public void QueryGetsItsDataSet()
        {
            using (var client = new TestClient(server.TcpPort))
            {
                client.Login(server.Clients);
                // The <ui> tag holds the value for :ui; the reply tags the column in upper case,
                // as UNM.
                client.Send("请求查询", "select unm from usr where ui=:ui", "ui=1");
                string reply = client.ReadUntil("<RequestType>请求查询</RequestType>");
                Assert.Contains("<DataSet>", reply);
                Assert.Contains("<UNM>admin</UNM>", reply);

                // markup characters in a value stay text
                client.Send("请求查询", "select 'A&B' as X from rdb$database");
                Assert.Contains("<X>A&amp;B</X>", client.ReadUntil("<RequestType>请求查询</RequestType>"));
            }
        }

        [Fact]
        public void TimeGroupUpdateIsQueuedOnTheOnlineControllers()
        {
            // The ident differs from the one in the other test because devices stay registered in
            // the shared fixture; registering first makes the controller online before the update.
            DeviceBase dev = RegisterDevice(0x7100001);
            using (var client = new TestClient(server.TcpPort))
            {
                client.Login(server.Clients);
                client.Send("请求操作", "update timegroup set start1=800 where ti=1");
                Assert.Contains("<Result>True</Result>", client.ReadUntil("<RequestType>请求操作</RequestType>"));
            }
            Assert.True(SpinWait.SpinUntil(() => dev.requestQueue.ToArray().Any(r => r is UpdateTimeGroupRequest), 5000));
        }

        /// <summary>Relays device messages (Main's timer) until the client gets one with this device's event.</summary>
        private string RelayUntil(TestClient client, DeviceBase dev, int eventType)
        {
            // For di 7 and event 240 this matches <di>7</di><etm>-5</etm><et>240</et>; the sign of
            // etm is optional.
            var record = new Regex("<di>" + dev.di + "</di><etm>-?\\d+</etm><et>" + eventType + "</et>");
            string events;
            do
            {
                // Each Relay posts one device message, which can belong to another device or
                // event, so the loop repeats and ends only through a match or the timeouts in
                // Relay and Read.
                server.Relay();
                events = client.ReadUntil("<RequestType>事件</RequestType>");
            } while (!record.IsMatch(events));
            return events;
        }

        [Fact]
        public void APushStillReachesTheOthersWhenOneClientsSocketFails()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            // The TcpClient is connected to a short-lived listener and then closed, so the
            // ClientInfo wraps a socket that can no longer be written.
            var gone = new TcpClient("127.0.0.1", ((IPEndPoint)listener.LocalEndpoint).Port);
            var dead = new ClientInfo { client = gone };
            gone.Close();
            listener.Stop();
            using (var client = new TestClient(server.TcpPort))
            {
                client.Login(server.Clients);
                server.Clients.ClientList.Insert(0, dead);
                try
                {
                    var msg = new MidaNo.Message.OutPut.SysaniaServerPublicMessage("弹窗事件");
                    msg.fillData("推送测试");
                    server.Clients.postMessage(msg);
                    client.ReadUntil("推送测试");
                }
                finally
                {
                    // Removed in finally so that later tests on the shared fixture never meet the
                    // dead entry.
                    server.Clients.ClientList.Remove(dead);
                }
            }
        }

        [Fact]
        public void RegisteredDeviceGoesOnlineAndOfflineForTheClient()
        {
            using (var client = new TestClient(server.TcpPort))
            {
                client.Login(server.Clients);
                DeviceBase dev = RegisterDevice(0x7100002);
                RelayUntil(client, dev, 240);

                // no further polls: the next offline check (every 10 s) finds it silent
                dev.timeout = 1;
                string offline = RelayUntil(client, dev, 241);
                // the offline event is published once: nothing more for it waits to be relayed
                Thread.Sleep(1000);
                // getMessage can give null, and null?.Message adds nothing to the string, so only
                // a message still queued after one second is counted.
                offline += server.Devices.getMessage()?.Message;
                Assert.Single(Regex.Matches(offline, "<di>" + dev.di + "</di><etm>-?\\d+</etm><et>241</et>").Cast<Match>());
            }
        }
    }

    /// <summary>The client side of a NewAccess controller, on the services and played controller of NewAccessTests.</summary>
    public class ClientNewAccessTests : IClassFixture<NewAccessServer>
    {
        private readonly NewAccessServer server;

        public ClientNewAccessTests(NewAccessServer server)
        {
            this.server = server;
        }

        [Fact]
        public void RemoteUnlockFromTheClientReachesTheController()
        {
            using (var client = new TestClient(server.Clients.ClientPort))
            {
                client.Login(server.Clients);
                // The Sql slot carries the package type as upper-case hex with no prefix, e.g. 26
                // would go as "1A"; PackageType is written as its enum name.
                client.Send("非SQL请求", ((int)NewAccessPackageType.What_LianDongUnLock).ToString("X"),
                    "PackageType=" + NewAccessPackageType.UNLOCKING_PACKAGE, "tunnelID=" + server.TunnelId);
                Assert.Contains("<Result>True</Result>", client.ReadUntil("<RequestType>非SQL请求</RequestType>"));
            }
            var unlock = server.Controller.Expect(NewAccessPackageType.What_LianDongUnLock);
            Assert.Equal(NewAccessServer.Door, unlock.header[4]);
        }
    }
}
