/*
 * These tests exercise the bridge to an outside platform together with the device and client
 * services that ClientServer provides. PlatformServer starts the bridge on a free loopback port
 * and sets the upload flag only around its init. TestPlatform speaks the platform's
 * length-prefixed GB2312 XML and pairs each reply with its request by NAME and SEQNO, skipping
 * pushed messages. Tests register old controllers over UDP or insert device rows, then check
 * replies, pushed events, rows written to cht, tunnel_cmd and events, and device request queues.
 * Device ids take a prefix plus a shared counter, so rows from different tests stay apart.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Xml;
using MidaNo;
using MidaNo.HY;
using MidaNo.Request;
using NormeTec;
using SysaniaCommon;
using Xunit;
using ZenteRia.Config;
using ZenteRia.DahuaAcess;
using ZenteRia.Model;
using ZenteRia.Model.Event;

namespace ZenteRia.Tests
{
    /// <summary>
    /// The services as startLoad joins them, and the platform bridge as Main_Load starts it when
    /// uploadDahuaAccess is set, on a free loopback port.
    /// </summary>
    public class PlatformServer : ClientServer
    {
        public readonly int PlatformPort;

        public PlatformServer()
        {
            Assert.True(ServerInfo.Instance.loadServerInfo());
            ReportInfoFactory.Instance.loadEventList();
            AppConfig.Instance.init(Path.Combine(ApplicationFilePath.configPath, "config.ini"));
            // A free port is found by binding port 0 and releasing it. The bridge is then
            // configured to listen on that port before init.
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            PlatformPort = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            AppConfig.Instance.uploadDahuaAccess = true;
            AppConfig.Instance.dahuaPort = PlatformPort;
            Assert.True(DahuaAccessManagementDahua.Instance.init());
            // read at start only; the copied config of a later start stays as it was
            AppConfig.Instance.uploadDahuaAccess = false;
        }
    }

    /// <summary>The outside platform: "5A6B", the body length in 8 digits, then GB2312 XML.</summary>
    public class TestPlatform : IDisposable
    {
        private static readonly Encoding Gb = Encoding.GetEncoding("GB2312");
        private readonly TcpClient tcp;
        /// <summary>
        /// Incremented before each request, so the first SEQNO is 60001. Replies are matched on
        /// this number.
        /// </summary>
        private int seq = 60000;

        public TestPlatform(int port)
        {
            tcp = new TcpClient("127.0.0.1", port) { ReceiveTimeout = 10000 };
        }

        public XmlElement Ask(string name, string body)
        {
            // The frame header is 12 ASCII bytes: "5A6B" then the XML byte count in 8 digits. For
            // example, a 150-byte XML body is sent as "5A6B00000150" followed by the XML.
            string no = (++seq).ToString();
            byte[] xml = Gb.GetBytes(string.Format("<?xml version=\"1.0\" encoding=\"gb2312\"?><MESSAGE NAME=\"{0}\" TYPE=\"REQ\" SEQNO=\"{1}\">{2}</MESSAGE>", name, no, body));
            byte[] frame = Gb.GetBytes("5A6B" + xml.Length.ToString("D8")).Concat(xml).ToArray();
            tcp.GetStream().Write(frame, 0, frame.Length);
            return Next(m => m.GetAttribute("NAME") == name && m.GetAttribute("SEQNO") == no);
        }

        /// <summary>The next message that matches; pushes in between are skipped.</summary>
        public XmlElement Next(Func<XmlElement, bool> match)
        {
            while (true)
            {
                var doc = new XmlDocument();
                // Reads the 12-byte prefix, parses characters 4-11 as the length, then reads and
                // parses exactly that many bytes. Messages the predicate rejects are dropped, so a
                // wrong predicate waits until the 10-second receive timeout throws.
                doc.LoadXml(Gb.GetString(Read(int.Parse(Gb.GetString(Read(12), 4, 8)))));
                if (match(doc.DocumentElement))
                    return doc.DocumentElement;
            }
        }

        /// <summary>
        /// Loops because a stream read may return fewer bytes than asked. A return of 0 means the
        /// bridge closed the connection.
        /// </summary>
        private byte[] Read(int count)
        {
            byte[] buffer = new byte[count];
            for (int got = 0; got < count;)
            {
                int n = tcp.GetStream().Read(buffer, got, count - got);
                if (n <= 0)
                    throw new IOException("closed");
                got += n;
            }
            return buffer;
        }

        public void Dispose()
        {
            tcp.Close();
        }
    }

    public class PlatformTests : IClassFixture<PlatformServer>
    {
        /// <summary>
        /// Starts from the low 24 bits of the clock ticks and is bumped with Interlocked.Increment,
        /// so each device id made by this class differs.
        /// </summary>
        private static long next = DateTime.Now.Ticks & 0xFFFFFF;
        private readonly PlatformServer server;
        private readonly DataBaseRequestHandleCenter db = DataBaseRequestHandleCenter.Instance;

        public PlatformTests(PlatformServer server)
        {
            this.server = server;
        }

        /// <summary>
        /// Arguments alternate key and value; for example, P("di", 5, "dt", 2) gives {di: 5, dt:
        /// 2}. An odd count throws when the last key has no value.
        /// </summary>
        private Dictionary<string, object> P(params object[] kv)
        {
            var d = new Dictionary<string, object>();
            for (int i = 0; i < kv.Length; i += 2)
                d.Add((string)kv[i], kv[i + 1]);
            return d;
        }

        /// <summary>An old access controller registers over UDP through the codec stand-in.</summary>
        private DeviceBase Register(UdpClient socket, long ident)
        {
            socket.Client.ReceiveTimeout = 10000;
            var to = new IPEndPoint(IPAddress.Loopback, server.UdpPort);
            byte[] packet = ImportDll.MakeRegister(PlayedDevice.Pt("DF_CARD"), 1, ident, 3, PlayedDevice.Config("门禁P"));
            socket.Send(packet, packet.Length, to);
            IPEndPoint from = null;
            // Any reply from the services' UDP port is accepted. The device is then polled for up
            // to 10 seconds until it is listed and online.
            socket.Receive(ref from);
            DeviceBase dev = null;
            Assert.True(SpinWait.SpinUntil(() => (dev = server.Devices.getCurrentDevice(ident)) != null && dev.Online, 10000));
            return dev;
        }

        /// <summary>A device row as an operator adds it, with the device list reloaded.</summary>
        private int AddDevice(int dt, long did)
        {
            // dt 17 rows start offline (onl 0), so the HY test can observe them come online. Every
            // other type starts online.
            Assert.True(db.localRequestOk("insert into device(did,dt,dnm,ip,onl) values(@did,@dt,'P',@ip,@onl)",
                P("did", did, "dt", dt, "ip", "127.0.0.1", "onl", dt == 17 ? 0 : 1)));
            return Convert.ToInt32(db.localRequestDataTable("select di from device where did=@did", P("did", did)).Rows[0][0]);
        }

        [Fact]
        public void AuthAndActiveAreAnswered()
        {
            using (var platform = new TestPlatform(server.PlatformPort))
            {
                Assert.Equal("0", platform.Ask("AUTH", "<PWD>123456</PWD>")["Result"].InnerText);
                Assert.Equal("NULL", platform.Ask("ACTIVE", "NULL").InnerText);
            }
        }

        [Fact]
        public void ADoorEventIsPushedAndItsStatusAnsweredFromTheCache()
        {
            using (var platform = new TestPlatform(server.PlatformPort))
            using (var socket = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
            {
                platform.Ask("ACTIVE", "NULL");
                long ident = 0x0000B10000000000 + Interlocked.Increment(ref next);
                // door 1 configured as a door (type 2), as an operator sets it
                Assert.True(db.localRequestOk("update access_dev set r1=2 where di=@di", P("di", Register(socket, ident).di)));
                server.Devices.getAllDeviceList();
                string door = ident.ToString("X") + "_1";
                // EventType 0x13 must reach the platform as EventID 19. LockA 0x80 must later be
                // answered as LinkState 1 and DoorState 1.
                var evt = new DEVICE_EVENT { EventType = 0x13, Owner = 1 };
                evt.withNoStatus();
                evt.updateEvt();
                evt.DInput = 0;
                evt.LockA = 0x80;  // linked, lock open
                byte[] packet = ImportDll.MakeEvents(PlayedDevice.Pt("DF_EVENTLOG"), 1, ident, default(DEVICE_CONFIGURATION), evt);
                socket.Send(packet, packet.Length, new IPEndPoint(IPAddress.Loopback, server.UdpPort));

                var pushed = platform.Next(m => m.GetAttribute("NAME") == "DOOREVENT" && m["DoorNo"].InnerText == door);
                Assert.Equal("19", pushed["EventID"].InnerText);
                // The pushed DOORSTATE is consumed before asking, so the later DOORSTATE reply is
                // matched by its own SEQNO.
                platform.Next(m => m.GetAttribute("NAME") == "DOORSTATE" && m["DoorNo"].InnerText == door);

                var state = platform.Ask("DOORSTATE", "<DoorNo>" + door + "</DoorNo>");
                Assert.Equal("1", state["LinkState"].InnerText);
                Assert.Equal("1", state["DoorState"].InnerText);
            }
        }

        [Fact]
        public void OpenDoorForAnOnlineOldControllerGoesToItsRequestQueue()
        {
            using (var platform = new TestPlatform(server.PlatformPort))
            using (var socket = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
            {
                long ident = 0x0000B20000000000 + Interlocked.Increment(ref next);
                DeviceBase dev = Register(socket, ident);

                var reply = platform.Ask("OPENDOOR", "<DoorNo>" + ident.ToString("X") + "_2</DoorNo>");

                Assert.Equal("0", reply["Result"].InnerText);
                // The accepted request must leave exactly one cht row with ct 2, cp1 49 and the
                // platform's user name, and a RemoteControlRequest must reach the device's queue
                // within 5 seconds.
                Assert.Equal(1, db.localRequestDataTable("select * from cht where di=@di and ct=2 and cp1=49 and unm='大华平台'", P("di", dev.di)).Rows.Count);
                Assert.True(SpinWait.SpinUntil(() => dev.requestQueue.ToArray().Any(r => r is RemoteControlRequest), 5000));
            }
        }

        [Fact]
        public void OpenDoorForANewControllerInsertsItsTunnelCommand()
        {
            long did = 0x0000B30000000000 + Interlocked.Increment(ref next);
            int di = AddDevice(2, did);
            // The only tunnel has index 2. Door 1 must succeed and write a command for
            // tunnel_index 2, while door 6 and a non-hex device id must both be refused.
            Assert.True(db.localRequestOk("insert into access_tunnel(di,tunnel_index) values(@di,2)", P("di", di)));
            using (var platform = new TestPlatform(server.PlatformPort))
            {
                Assert.Equal("0", platform.Ask("OPENDOOR", "<DoorNo>" + did.ToString("X") + "_1</DoorNo>")["Result"].InnerText);
                // door 6 has no tunnel of a newer controller
                Assert.Equal("1", platform.Ask("OPENDOOR", "<DoorNo>" + did.ToString("X") + "_6</DoorNo>")["Result"].InnerText);
                // a device id that is not hexadecimal is refused too
                Assert.Equal("1", platform.Ask("OPENDOOR", "<DoorNo>DOOR_1</DoorNo>")["Result"].InnerText);
            }
            // Exactly one row means neither refused request wrote a tunnel command.
            var rows = db.localRequestDataTable("select * from tunnel_cmd where di=@di", P("di", di));
            Assert.Equal(1, rows.Rows.Count);
            Assert.Equal("33", rows.Rows[0]["cmd_type"].ToString());
            Assert.Equal("2", rows.Rows[0]["tunnel_index"].ToString());
        }

        [Fact]
        public void EmployeeDataIsAnsweredWithNameAndCard()
        {
            // The reply must take the name and department from employee and the card number from
            // the ids row linked by WI.
            Assert.True(db.localRequestOk("insert into employee(wi,nm,num,dpt,cpn) values(9901,'张三','E9901','保卫科','13800000000')"));
            Assert.True(db.localRequestOk("insert into ids(id,wi,bfinger) values(99010001,9901,2)"));
            using (var platform = new TestPlatform(server.PlatformPort))
            {
                var reply = platform.Ask("GETEMPDATA", "<EmpNo>E9901</EmpNo>");
                Assert.Equal("张三", reply["EmpName"].InnerText);
                Assert.Equal("99010001", reply["CardNo"].InnerText);
                Assert.Equal("保卫科", reply["DeptName"].InnerText);
            }
        }

        [Fact]
        public void XinChenCommandRunsThroughCastleWritesItsAckAndTellsTheClients()
        {
            long did = 0x0003000000000000 + Interlocked.Increment(ref next);
            int di = AddDevice(16, did);
            server.Devices.getAllDeviceList();
            using (var client = new TestClient(server.TcpPort))
            {
                client.Login(server.Clients);
                // The client inserts a cht command with ack 255 and cp1 set to the get-status
                // request. The clients must be told with a status message naming this di and three
                // records, and the row's ack must end at 0.
                client.Send("请求操作", string.Format("insert into cht(di,etm,ct,cp1,ack) values({0},{1},2,{2},255)",
                    di, CommonHandler.DateTimeTolong(DateTime.Now), (int)XinChenRequestType.XinChenGetStatus));

                string status = client.ReadUntil("<RequestType>新辰状态</RequestType>");
                Assert.Contains("<Source>" + di + "</Source>", status);
                Assert.Contains("<RecordNum>3</RecordNum>", status);
            }
            Assert.Equal("0", db.localRequestDataTable("select ack from cht where di=@di", P("di", di)).Rows[0][0].ToString());
        }

        [Fact]
        public void XinChenCabinPushesAnEventOverTcpEvenWithABadTime()
        {
            long did = 0x0007000000000000 + Interlocked.Increment(ref next);
            int di = AddDevice(16, did);
            server.Devices.getAllDeviceList();
            // The XinChen services are loaded after the device list is reloaded, and must succeed
            // before the cabin connects to their port.
            Assert.True(server.Devices.loadXinChenDeviceServices());

            // Cabin 7 (10007), month 0, event 5; B7 ... checksum of bytes 1-13 ... B7.
            var frame = new byte[17];
            frame[0] = frame[16] = 0xB7;
            // The cabin number is written big-endian in bytes 2-3.
            frame[2] = 10007 >> 8;
            frame[3] = 10007 & 0xFF;
            // BitConverter gives little-endian bytes on usual platforms, so Reverse stores the
            // time word big-endian at bytes 9-12.
            BitConverter.GetBytes((26 << 26) | (18 << 17) | (8 << 12)).Reverse().ToArray().CopyTo(frame, 9);
            frame[13] = 5;
            // The checksum is the sum of bytes 1-13, stored high byte first at 14-15. The frame
            // must produce exactly one event row with ET 0x2005.
            int sum = frame.Skip(1).Take(13).Sum(b => b);
            frame[14] = (byte)(sum >> 8);
            frame[15] = (byte)sum;
            using (var cabin = new TcpClient("127.0.0.1", MidaNo.SysaniaServerInfo.XinChenDeviceClientPort))
                cabin.GetStream().Write(frame, 0, frame.Length);

            Assert.True(SpinWait.SpinUntil(() =>
            {
                db.doInsertDataBase();
                return db.localRequestDataTable(string.Format("select * from {0} where di={1} and et={2}", ServerInfo.Instance.EventTableName, di, 0x2005)).Rows.Count == 1;
            }, 10000));
        }

        [Fact]
        public void HYManagementStartsThroughTheSdkAndTheCabinComesOnline()
        {
            long did = 0x0000B40000000000 + Interlocked.Increment(ref next);
            // The row starts offline. After HYManagement.init, one event with ET 240 and ONL 1
            // must appear within 10 seconds.
            int di = AddDevice(17, did);

            Assert.True(HYManagement.Instance.init());

            Assert.True(SpinWait.SpinUntil(() =>
            {
                db.doInsertDataBase();
                var events = db.localRequestDataTable(string.Format("select * from {0} where di={1} and et=240", ServerInfo.Instance.EventTableName, di));
                return events.Rows.Count == 1 && db.localRequestDataTable("select onl from device where di=@di", P("di", di)).Rows[0][0].ToString() == "1";
            }, 10000));
            // the platform sees the cabin's doors linked once its online event is handled
            using (var platform = new TestPlatform(server.PlatformPort))
                Assert.True(SpinWait.SpinUntil(() => platform.Ask("DOORSTATE", "<DoorNo>" + did.ToString("X") + "_1</DoorNo>")["LinkState"].InnerText == "1", 5000));
        }
    }
}
