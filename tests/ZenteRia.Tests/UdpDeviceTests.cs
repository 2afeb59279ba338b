/*
 * Runs the UDP device service on a free loopback port and plays devices against it, checking
 * replies, database rows, queued requests and client messages. UdpServer is the fixture that every
 * test in UdpDeviceTests shares: it readies the database, server info and event list, then starts
 * the device services. Each test gets its own PlayedDevice, with its own socket and identity,
 * which builds packets through ImportDll. The network tests register their device before sending
 * anything else. The last three tests drive AccessDevice and FingerRequest directly, without
 * packets.
 */
using System;
using System.Data;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using FenroRia;
using MidaNo;
using MidaNo.Request;
using NormeTec;
using Xunit;
using ZenteRia.Model;
using ZenteRia.Model.Event;

namespace ZenteRia.Tests
{
    /// <summary>
    /// The UDP device service as Main.startLoad starts it after the licence check, on a free
    /// loopback port.
    /// </summary>
    public class UdpServer
    {
        /// <summary>
        /// One DeviceManagement serves every test in the class, so device state and queued client
        /// messages carry over between tests.
        /// </summary>
        public readonly DeviceManagement Devices;
        public readonly int Port;

        public UdpServer()
        {
            TestDatabase.Init();
            Assert.True(ServerInfo.Instance.loadServerInfo());
            ReportInfoFactory.Instance.loadEventList();
            // Binding to port 0 makes the OS pick a free port; the client is disposed right away
            // so DeviceManagement can bind that port itself.
            using (var udp = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
                Port = ((IPEndPoint)udp.Client.LocalEndPoint).Port;
            Devices = new DeviceManagement(Port);
            // startLoad hands the device messages to the clients; no client is logged in here.
            Devices.handleMessage = message => { };
            Assert.True(Devices.loadDeviceServices());
            // The test takes a non-null timer as the sign that the services run; SpinUntil returns
            // false after 10 s and the assert fails.
            Assert.True(SpinWait.SpinUntil(() => Devices.timer != null, 10000));
        }

        /// <summary>Waits for the client message of event et of device di.</summary>
        public void WaitEvent(object di, int et)
        {
            // Messages drained in earlier polls stay in the text, so an event matches even when
            // another device's messages arrive first.
            var text = new StringBuilder();
            // For di 7 and et 4115 the pattern is <di>7</di><etm>\d+</etm><et>4115</et>, with any
            // digits as the time.
            var pattern = string.Format("<di>{0}</di><etm>\\d+</etm><et>{1}</et>", di, et);
            Assert.True(SpinWait.SpinUntil(() =>
            {
                var msg = Devices.getMessage();
                // A null result means no message this poll; the condition is checked again until
                // the 10 s limit.
                if (msg != null)
                    text.Append(msg.Message);
                return Regex.IsMatch(text.ToString(), pattern);
            }, 10000), pattern);
        }
    }

    /// <summary>
    /// A device played through the ImportDll codec: it sends packets to the server and reads the
    /// replies.
    /// </summary>
    public class PlayedDevice : IDisposable
    {
        /// <summary>
        /// Seeded from the low 32 bits of the current ticks, so a run's identities differ from the
        /// last run's; masking keeps the seed below 2^32, which leaves the high bytes of each
        /// identBase intact.
        /// </summary>
        static long next = DateTime.Now.Ticks & 0xFFFFFFFF;
        public readonly UdpClient Socket = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0));
        public readonly long Ident;
        public readonly byte Type;
        readonly int port;

        public PlayedDevice(UdpServer server, byte type, long identBase)
        {
            port = server.Port;
            Type = type;
            // Interlocked gives each device a new number even when constructors race; for base
            // 0x0000A10000000000 the identity is that base plus the counter.
            Ident = identBase + Interlocked.Increment(ref next);
            // A lost reply makes Receive throw after 10 s instead of blocking the test run.
            Socket.Client.ReceiveTimeout = 10000;
        }

        /// <summary>The byte of a package type the device operations dispatch on.</summary>
        public static byte Pt(string name)
        {
            // Takes the first enum named PackageType in DeviceManagement's assembly that defines
            // the name; First throws if no such enum has it.
            var type = typeof(DeviceManagement).Assembly.GetTypes()
                .First(t => t.IsEnum && t.Name == "PackageType" && Enum.IsDefined(t, name));
            // The enum value goes through int and is then cast to the single type byte a packet
            // carries.
            return (byte)Convert.ToInt32(Enum.Parse(type, name));
        }

        public static DEVICE_CONFIGURATION Config(string name)
        {
            var ip = new in_addr(IPAddress.Loopback);
            return new DEVICE_CONFIGURATION { DeviceName = name, MyPAddr = ip, GatePAddr = ip, ServerPAddr = ip, SubNetMask = new in_addr(IPAddress.Parse("255.0.0.0")), ServerPort = 1 };
        }

        public void Send(byte[] packet)
        {
            Socket.Send(packet, packet.Length, new IPEndPoint(IPAddress.Loopback, port));
        }

        /// <summary>
        /// The from socket lets a test read replies that arrive on another port, as the 4G test
        /// does on port 1000; the sender's endpoint is discarded.
        /// </summary>
        public byte[] Receive(UdpClient from = null)
        {
            var remote = new IPEndPoint(IPAddress.Any, 0);
            return (from ?? Socket).Receive(ref remote);
        }

        public byte[] Register(string name = "T")
        {
            // Type 0 registers with the CABINET_USER package type, any other type with DF_CARD.
            Send(ImportDll.MakeRegister(Pt(Type == 0 ? "CABINET_USER" : "DF_CARD"), Type, Ident, 3, Config(name)));
            return Receive();
        }

        public void Dispose()
        {
            Socket.Close();
        }
    }

    /// <summary>
    /// Each test uses its own identBase, so the devices and their rows do not collide within the
    /// shared server.
    /// </summary>
    public class UdpDeviceTests : IClassFixture<UdpServer>
    {
        readonly UdpServer server;
        readonly DataBaseRequestHandleCenter db = DataBaseRequestHandleCenter.Instance;

        public UdpDeviceTests(UdpServer server)
        {
            this.server = server;
        }

        /// <summary>
        /// Looks the row up by did, the device's identity; di in that row is the number the client
        /// messages carry.
        /// </summary>
        DataTable Device(long ident)
        {
            return db.localRequestDataTable("select * from device where did=@did", new System.Collections.Generic.Dictionary<string, object> { { "did", ident } });
        }

        static DEVICE_EVENT NewEvent(int type, short owner)
        {
            var evt = new DEVICE_EVENT { EventType = type, Owner = owner };
            evt.withNoStatus();
            evt.updateEvt();
            return evt;
        }

        /// <summary>
        /// An identity not yet in the device table registers from scratch.
        /// </summary>
        [Fact]
        public void UnknownControllerRegisters()
        {
            using (var dev = new PlayedDevice(server, 1, 0x0000A10000000000))
            {
                var reply = dev.Register("门禁A");

                Assert.Equal(0x11, reply[0]);
                // The reply echoes the identity as an Int64 right after the header.
                Assert.Equal(dev.Ident, BitConverter.ToInt64(reply, ImportDll.HeaderLength));
                var row = Device(dev.Ident).Rows[0];
                Assert.Equal("门禁A", row["dnm"].ToString());
                Assert.Equal("1", row["onl"].ToString());
                server.WaitEvent(row["di"], (int)GenerateEventType.OnLine);
                var queued = server.Devices.getCurrentDevice(dev.Ident).requestQueue.Select(r => r.GetType()).ToList();
                // Registration queues these requests in exactly this order; the order is part of
                // what the test checks.
                Assert.Equal(new[] { typeof(DownLoadTimeGroupRequest), typeof(ReadingBackRequest), typeof(SendAccessPriRequest),
                    typeof(SendPriGroupRequest), typeof(AccessRequestFinishedRequest), typeof(SynTimeRequest) }, queued);
            }
        }

        [Fact]
        public void EventUploadBecomesRowAndClientMessage()
        {
            using (var dev = new PlayedDevice(server, 1, 0x0000A20000000000))
            {
                dev.Register();
                // The device's event type 0x13 is expected back as 0x1013, which is 4115 in the
                // SQL below.
                dev.Send(ImportDll.MakeEvents(PlayedDevice.Pt("DF_EVENTLOG"), 1, dev.Ident, default(DEVICE_CONFIGURATION), NewEvent(0x13, 0)));

                // The acknowledgement is a bare header with no body.
                Assert.Equal(ImportDll.HeaderLength, dev.Receive().Length);
                var di = Device(dev.Ident).Rows[0]["di"];
                server.WaitEvent(di, 0x1013);
                Assert.True(SpinWait.SpinUntil(() =>
                {
                    // Each poll flushes pending inserts, so the event row can appear within 15 s.
                    db.doInsertDataBase();
                    var rows = db.localRequestDataTable(string.Format("select * from {0} where di={1} and et=4115", ServerInfo.Instance.EventTableName, di));
                    return rows != null && rows.Rows.Count == 1;
                }, 15000));
            }
        }

        [Fact]
        public void QueuedTimeGroupsGoOutOnPollAndTheirEchoCompletesThem()
        {
            using (var dev = new PlayedDevice(server, 1, 0x0000A30000000000))
            {
                dev.Register();
                var device = server.Devices.getCurrentDevice(dev.Ident);
                // Group 1's second slot starts at midnight: 00:00 to 08:00.
                Assert.True(DataBaseRequestHandleCenter.Instance.localRequestOk("update timegroup set start2=0, end2=800 where ti=1"));
                // A clock packet acts as the device's poll; the server answers it with the time
                // group download queued at registration.
                dev.Send(ImportDll.MakePackage(PlayedDevice.Pt("DF_CARD_CLOCK"), 1, dev.Ident));
                var groups = dev.Receive();
                Assert.Equal(16, groups[ImportDll.HeaderLength]);
                // Skips the header and 1 + 2 + 4 bytes; start2 0 and end2 800 come out as the
                // bytes 0,0 and 8,0.
                Assert.Equal(new byte[] { 0, 0, 8, 0 }, groups.Skip(ImportDll.HeaderLength + 1 + 2 + 4).Take(4).ToArray());
                Assert.IsType<DownLoadTimeGroupRequest>(device.currentRequest);

                // The device echoes the download with the type byte changed, and that echo
                // completes the request.
                groups[0] = PlayedDevice.Pt("DF_TIMEPRIVILEGEGROUP");
                dev.Send(groups);

                dev.Receive();
                Assert.False(device.currentRequest is DownLoadTimeGroupRequest);
                server.WaitEvent(device.di, (int)GenerateEventType.UpdateTimeGroupOK);
            }
        }

        [Fact]
        public void FourGRequestIsPushedAndItsAckCompletesIt()
        {
            // Replies for this device reach loopback port 1000 and not the device's socket, so the
            // test binds that port first; the bind fails if the port is taken.
            using (var port1000 = new UdpClient(new IPEndPoint(IPAddress.Loopback, 1000)))
            using (var dev = new PlayedDevice(server, 1, 0x0100000000000000))
            {
                port1000.Client.ReceiveTimeout = 10000;
                dev.Send(ImportDll.MakeRegister(PlayedDevice.Pt("DF_CARD"), 1, dev.Ident, 3, PlayedDevice.Config("4G")));
                Assert.Equal(0x11, dev.Receive(port1000)[0]);
                var device = server.Devices.getCurrentDevice(dev.Ident);
                Assert.IsType<FourGAccessDevice>(device);

                dev.Send(ImportDll.MakePackage(PlayedDevice.Pt("DF_CARD_CLOCK"), 1, dev.Ident));
                var groups = dev.Receive(port1000);
                Assert.Equal(0xF4, groups[0]);
                Assert.IsType<DownLoadTimeGroupRequest>(device.currentRequest);

                groups[0] = PlayedDevice.Pt("DF_TIMEPRIVILEGEGROUP");
                dev.Send(groups);
                // The echo is answered with a 0xFA packet before the UpdateTimeGroupOK event.
                Assert.Equal(0xFA, dev.Receive(port1000)[0]);
                server.WaitEvent(device.di, (int)GenerateEventType.UpdateTimeGroupOK);
                Assert.False(device.currentRequest is DownLoadTimeGroupRequest);
            }
        }

        [Fact]
        public void CabinRegistersAndReportsAnEvent()
        {
            // Type 0 registers as a cabinet, which the row stores as dt 0.
            using (var dev = new PlayedDevice(server, 0, 0x0000C10000000000))
            {
                Assert.Equal(0x11, dev.Register("柜")[0]);
                Assert.Equal("0", Device(dev.Ident).Rows[0]["dt"].ToString());

                dev.Send(ImportDll.MakeEvents(PlayedDevice.Pt("CABINET_EVENT"), 0, dev.Ident, PlayedDevice.Config("柜"), NewEvent(34, 1)));

                var request = dev.Receive();
                // The cabinet's reply is checked only at bytes 0, 16 and 17.
                Assert.Equal(new byte[] { 0xFA, 0xA0, 0x05 }, new[] { request[0], request[16], request[17] });
                // Unlike the controller's 0x13, the cabinet's event type 34 reaches the client
                // unchanged.
                server.WaitEvent(Device(dev.Ident).Rows[0]["di"], 34);
            }
        }

        [Fact]
        public void TunnelTypesReadBackTwiceStayTheSame()
        {
            // Device doors 2 and 2: the first becomes type 4, the second 5, on every read.
            var device = new AccessDevice();
            device.updateDoors(new byte[] { 2, 2, 0, 0, 0 });
            // The second read must give the same types as the first, so the result does not depend
            // on how often doors are read.
            device.updateDoors(new byte[] { 2, 2, 0, 0, 0 });
            Assert.Equal(new byte[] { 4, 5 }, new[] { device.r1, device.r2 });
        }

        [Fact]
        public void AFingerDownloadFindsTheTemplateOfTheTunnelsDataType()
        {
            var device = new AccessDevice { di = 9100 };
            int wi = 9100;
            var fd = new byte[512];
            // Two templates share wi 9100 and fi 1 and differ only in datatype, 1 and 0.
            db.localRequestOk("insert into fingerdata(wi,fi,fd,datatype) values(@wi,1,@fd,1)", new System.Collections.Generic.Dictionary<string, object> { { "wi", wi }, { "fd", fd } });
            db.localRequestOk("insert into fingerdata(wi,fi,fd,datatype) values(@wi,1,@fd,0)", new System.Collections.Generic.Dictionary<string, object> { { "wi", wi }, { "fd", fd } });
            // The request row starts with ack 255, and the row's ri is set to the same value as
            // di.
            db.localRequestOk(string.Format("insert into t_fingerrequest(ri,di,ti,ci,wi,fi,ack) values({0},{0},1,{1},{2},1,255)", device.di, (int)FingerControlType.DownloadFinger, wi));

            // A positive return means a packet was written into the 2048-byte buffer.
            Assert.True(new FingerRequest(device, 1).SendRequest(new byte[2048]) > 0);
            // After the request is sent its ack moves from 255 to 254.
            Assert.Equal("254", db.localRequestDataTable("select ack from t_fingerrequest where di=" + device.di).Rows[0][0].ToString());
        }

        [Fact]
        public void MultiCardGroupCompletesOnlyWithItsMembers()
        {
            var device = new AccessDevice();
            var groups = new DataTable();
            groups.Columns.Add("mi");
            groups.Columns.Add("id");
            // Group 1 has members 1, 2 and 3; group 2 has members 1 and 5.
            groups.Rows.Add(1, 1); groups.Rows.Add(1, 2); groups.Rows.Add(1, 3);
            groups.Rows.Add(2, 1); groups.Rows.Add(2, 5);
            device.createGroups(groups, 1);

            // Card 1 alone completes neither group, and card 2 leaves group 1 still waiting for
            // card 3.
            Assert.False(device.addToGroups(1, 1));
            Assert.False(device.addToGroups(2, 1));
            // Card 5 follows card 1, which completes group 2, so only this call returns true.
            Assert.True(device.addToGroups(5, 1));
        }
    }
}
