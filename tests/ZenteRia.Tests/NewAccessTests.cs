/*
 * These tests drive the NewAccess controller protocol end to end over loopback sockets.
 * NewAccessServer inserts a DEVICE row whose IP and PORT point at a listener the test owns. It
 * starts the device and client services wired to each other, accepts the connection the server
 * dials, and plays the register handshake, answering each command before the next one arrives.
 * Tests then send controller frames or client requests through Devices.handleRequest and check the
 * frames returned and the rows written. Because the class fixture is shared, the registered link,
 * the tunnel and all inserted rows carry over from one test to the next.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using FenroRia;
using MidaNo.Message;
using NormeTec;
using SysaniaCommon;
using Xunit;
using ZenteRia.Model;
using ZenteRia.Model.Event;
using ZenteRia.Model.Message;
using ZenteRia.NewAccess;
using ZenteRia.NewAccess.Constant;
using ZenteRia.NewAccess.Model;
using ZenteRia.NewAccess.Service;

namespace ZenteRia.Tests
{
    /// <summary>The controller's side of the frames: 31-byte header (AA 55), body, CRC32.</summary>
    public class PlayedController : IDisposable
    {
        public readonly TcpClient Socket;
        readonly NetworkStream stream;
        /// <summary>
        /// Written into bytes 13-16 of every frame this controller builds.
        /// </summary>
        readonly uint did;

        public PlayedController(TcpClient socket, uint did)
        {
            Socket = socket;
            this.did = did;
            stream = socket.GetStream();
            // A 10-second read timeout turns a missing server frame into an IOException, so a test
            // fails instead of hanging.
            stream.ReadTimeout = 10000;
        }

        /// <summary>
        /// Header layout: AA 55, header length 31, src at byte 3, body length at 5-6, total at 7-8,
        /// index at 9-10, type at 11, did at 13-16. Bytes 4, 12 and 17-30 stay zero. Multi-byte
        /// fields use BitConverter's machine byte order. Example: a 1-byte body gives a 36-byte
        /// frame with its CRC at bytes 32-35.
        /// </summary>
        public byte[] Frame(PackageType type, byte src, byte[] body, ushort total = 1, ushort index = 1)
        {
            var frame = new byte[31 + body.Length + 4];
            frame[0] = 0xAA;
            frame[1] = 0x55;
            frame[2] = 31;
            frame[3] = src;
            BitConverter.GetBytes((ushort)body.Length).CopyTo(frame, 5);
            BitConverter.GetBytes(total).CopyTo(frame, 7);
            BitConverter.GetBytes(index).CopyTo(frame, 9);
            frame[11] = (byte)type;
            BitConverter.GetBytes(did).CopyTo(frame, 13);
            body.CopyTo(frame, 31);
            // The CRC covers header and body, frame.Length - 4 bytes, and is computed while the
            // trailer is still zero, then written over it.
            BitConverter.GetBytes(CRC32.GetCRC32Str(frame, 0, frame.Length - 4)).CopyTo(frame, frame.Length - 4);
            return frame;
        }

        public void Send(byte[] frame)
        {
            stream.Write(frame, 0, frame.Length);
        }

        public void Send(PackageType type, byte src, byte[] body)
        {
            Send(Frame(type, src, body));
        }

        /// <summary>The next frame from the server: header and body.</summary>
        public (byte[] header, byte[] body) Next()
        {
            // Reading takes three steps: the fixed header, then the body length from bytes 5-6,
            // then the 4-byte CRC. Server frames must start 55 AA, the reverse of the AA 55 this
            // class sends. Their CRC must match the one recomputed over header plus body.
            byte[] header = read(31);
            Assert.Equal(new byte[] { 0x55, 0xAA }, header.Take(2).ToArray());
            byte[] body = read(BitConverter.ToUInt16(header, 5));
            byte[] crc = read(4);
            Assert.Equal(CRC32.GetCRC32Str(header.Concat(body).ToArray(), 0, 31 + body.Length), BitConverter.ToUInt32(crc, 0));
            return (header, body);
        }

        /// <summary>The next frame of the given type (others skipped).</summary>
        public (byte[] header, byte[] body) Expect(PackageType type)
        {
            // Frames of other types are discarded. The loop ends only on a match or when the
            // stream's read timeout throws.
            while (true)
            {
                var frame = Next();
                if (frame.header[11] == (byte)type)
                    return frame;
            }
        }

        /// <summary>
        /// NetworkStream.Read may return fewer bytes than asked, so it loops until count bytes
        /// arrive. A return of 0 means the server closed the link.
        /// </summary>
        byte[] read(int count)
        {
            var data = new byte[count];
            for (int got = 0; got < count;)
            {
                int n = stream.Read(data, got, count - got);
                if (n <= 0) throw new IOException("closed");
                got += n;
            }
            return data;
        }

        public void Dispose()
        {
            Socket.Close();
        }
    }

    /// <summary>
    /// The services as Main.startLoad joins them, with one NewAccess controller (DEVICE.DT 2) whose
    /// DEVICE.IP:PORT is a loopback listener played by the test. The fixture lets it register
    /// (terminal index 2) and records what the server sent.
    /// </summary>
    public class NewAccessServer : IDisposable
    {
        public const uint Did = 0x5A0C1001;
        /// <summary>
        /// Used as the src byte of every controller frame and as the tunnel index. Server replies
        /// carry it back in header byte 4.
        /// </summary>
        public const byte Door = 2;
        public readonly DeviceManagement Devices;
        public readonly ClientManagement Clients;
        public readonly PlayedController Controller;
        public readonly int Di;
        public readonly NewAccessDevice Device;
        /// <summary>
        /// Holds the types of the two frames the server sends after the register ack, in arrival
        /// order.
        /// </summary>
        public readonly List<PackageType> SentAfterRegister = new List<PackageType>();
        public readonly byte KeepLinkSeconds;
        readonly TcpListener listener;

        public NewAccessServer()
        {
            // Database, server info, event list and NewAccess config are loaded before the DEVICE
            // row and the services, so the services start with that state in place.
            TestDatabase.Init();
            Assert.True(ServerInfo.Instance.loadServerInfo());
            ReportInfoFactory.Instance.loadEventList();
            NewAccessConfig.Instance.init(Path.Combine(ApplicationFilePath.configPath, "config.ini"));
            // Port 0 lets the OS choose a free port. That port becomes the device's PORT, so the
            // server dials back into this listener.
            listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            Db.localRequestOk("insert into DEVICE(DID,DT,DNM,ONL,IP,PORT) values(@did,2,'NewAccess',0,'127.0.0.1',@port)",
                new Dictionary<string, object> { { "did", (long)Did }, { "port", port } });
            Di = Convert.ToInt32(Db.localRequestDataTable("select DI from DEVICE where DID=@did", new Dictionary<string, object> { { "did", (long)Did } }).Rows[0][0]);

            // Free UDP and TCP ports are found by binding port 0 and releasing the socket. The
            // services then bind those numbers.
            int udpPort, tcpPort;
            using (var udp = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
                udpPort = ((IPEndPoint)udp.Client.LocalEndPoint).Port;
            var tcp = new TcpListener(IPAddress.Loopback, 0);
            tcp.Start();
            tcpPort = ((IPEndPoint)tcp.LocalEndpoint).Port;
            tcp.Stop();
            Devices = new DeviceManagement(udpPort);
            Clients = new ClientManagement(tcpPort);
            Assert.True(Devices.loadDeviceServices());
            Assert.True(Clients.loadClientServices());
            // Requests from clients go to device handling, and messages from devices are posted to
            // clients. Both directions are needed for client-driven commands and for
            // notifications.
            Clients.handleRequestAction = Devices.handleRequest;
            Devices.handleMessage = Clients.postMessage;

            // the device list loads on the UDP thread; the device then dials the listener
            Assert.True(listener.Server.Poll(10000000, SelectMode.SelectRead));
            Controller = new PlayedController(listener.AcceptTcpClient(), Did);
            Device = (NewAccessDevice)Devices.getCurrentDevice(Di);
            Controller.Expect(PackageType.RegisterCmd);
            // The register ack body is the single byte 14.
            Controller.Send(PackageType.ACK_Register, Door, new byte[] { 14 });
            // each command goes out when the previous one is answered
            var syncTime = Controller.Next();
            SentAfterRegister.Add((PackageType)syncTime.header[11]);
            Controller.Send(PackageType.ACK_SyncTimeCmd, Door, new byte[] { 1 });
            var query = Controller.Next();
            SentAfterRegister.Add((PackageType)query.header[11]);
            // The first body byte of QueryDevice is the keep-link interval, later compared with
            // newAccessTcpKeepLinkSeconds.
            KeepLinkSeconds = query.body[0];
            Controller.Send(PackageType.ACK_QueryDevice, Door, new byte[] { 1 });
            // heartbeat: status, door states, reader link bits (reader 1 linked)
            Controller.Send(PackageType.KeepAlive, Door, new byte[] { 0, 0, 0, 0, 0, 1 });
        }

        public static DataBaseRequestHandleCenter Db => DataBaseRequestHandleCenter.Instance;

        /// <summary>
        /// Re-queried on each read. Rows[0] requires an ACCESS_TUNNEL row for this device and door
        /// index.
        /// </summary>
        public int TunnelId => Convert.ToInt32(Db.localRequestDataTable("select TUNNEL_ID from ACCESS_TUNNEL where DI=@di and TUNNEL_INDEX=@idx",
            new Dictionary<string, object> { { "di", Di }, { "idx", Door } }).Rows[0][0]);

        public static object Scalar(string sql, params object[] values)
        {
            var parms = new Dictionary<string, object>();
            for (int i = 0; i < values.Length; i++) parms.Add("p" + i, values[i]);
            var dt = Db.localRequestDataTable(sql, parms);
            return dt.Rows.Count > 0 ? dt.Rows[0][0] : null;
        }

        /// <summary>Waits until the query gives the value, flushing the queued event inserts.</summary>
        public static void WaitFor(object expected, string sql, params object[] values)
        {
            // Compares string forms, so an expected int 1 matches a long or string "1" from the
            // database. Queued inserts are flushed on every poll, polling stops after 15 seconds,
            // and the SQL text is the failure message.
            Assert.True(SpinWait.SpinUntil(() =>
            {
                Db.doInsertDataBase();
                return Equals(Convert.ToString(Scalar(sql, values)), Convert.ToString(expected));
            }, 15000), sql);
        }

        public void Dispose()
        {
            // Teardown runs in this order: device, then controller socket, listener, client
            // services, and finally the DEVICE row.
            Device?.onDeleteDevice();
            Controller.Dispose();
            listener.Stop();
            Clients.clean();
            Db.localRequestOk("delete from DEVICE where DI=@di", new Dictionary<string, object> { { "di", Di } });
        }
    }

    public class NewAccessTests : IClassFixture<NewAccessServer>
    {
        readonly NewAccessServer server;

        public NewAccessTests(NewAccessServer server)
        {
            this.server = server;
        }

        /// <summary>
        /// Builds a 32-byte record with 0xA1 at byte 0, the did at 1-4, six time bytes at 5-10, the
        /// event id at 11, and the card as 8 little-endian bytes at 12-19. The server stores ET as
        /// 0xA100 plus the event id; for example, 0x21 becomes 0xA121.
        /// </summary>
        static byte[] EventRecord(byte eventId, ulong card)
        {
            var record = new byte[32];
            record[0] = 0xA1;
            BitConverter.GetBytes(NewAccessServer.Did).CopyTo(record, 1);
            new byte[] { 26, 12, 13, 8, 30, 0 }.CopyTo(record, 5);
            record[11] = eventId;
            BitConverter.GetBytes(card).CopyTo(record, 12);
            return record;
        }

        static InputSqlNoInqueryMessage Sql(string sql)
        {
            // The SQL is wrapped in the client XML command shape, and validateData must accept it
            // before the message reaches handleRequest.
            var message = new InputSqlNoInqueryMessage("<Command><RequestType>请求操作</RequestType><RequestID>1</RequestID><Sql>" + sql + "</Sql></Command>");
            Assert.True(message.validateData());
            return message;
        }

        static InputNonSqlMessage Command(PackageType type, string parms = "")
        {
            var message = new InputNonSqlMessage("<Command><RequestType>非SQL请求</RequestType><RequestID>1</RequestID><PackageType>" + type + "</PackageType>" + parms + "</Command>");
            Assert.True(message.validateData());
            return message;
        }

        [Fact]
        public void RegisterAckBringsTimeSyncAndDeviceQueryAndTheTunnelOnline()
        {
            Assert.Equal(new List<PackageType> { PackageType.SyncTimeCmd, PackageType.QueryDevice }, server.SentAfterRegister);
            Assert.Equal((byte)NewAccessConfig.Instance.newAccessTcpKeepLinkSeconds, server.KeepLinkSeconds);
            NewAccessServer.WaitFor(1, "select ON_LINE from ACCESS_TUNNEL where DI=@p0 and TUNNEL_INDEX=@p1", server.Di, NewAccessServer.Door);
            Assert.Equal("1", Convert.ToString(NewAccessServer.Scalar("select ONL from DEVICE where DI=@p0", server.Di)));
            Assert.True(server.Device.Online);
            // The device's tunnel map must resolve the door index to the same TUNNEL_ID that is
            // stored in ACCESS_TUNNEL.
            Assert.Equal(server.TunnelId, server.Device.client.tunelIndexDic[NewAccessServer.Door]);
        }

        [Fact]
        public void AnEventUploadBecomesAnEventRowAndIsAcknowledged()
        {
            // The event goes up as ACK_GetEvent. The server answers with an UpEvent frame whose
            // body is {1} and whose header byte 4 is the door.
            server.Controller.Send(PackageType.ACK_GetEvent, NewAccessServer.Door, EventRecord(0x21, 0x1234));

            var ack = server.Controller.Expect(PackageType.UpEvent);
            Assert.Equal(NewAccessServer.Door, ack.header[4]);
            Assert.Equal(new byte[] { 1 }, ack.body);
            NewAccessServer.WaitFor(1, "select count(*) from " + ServerInfo.Instance.EventTableName + " where DI=@p0 and ET=@p1 and EC=@p2",
                server.Di, 0xA100 + 0x21, 0x1234);
        }

        [Fact]
        public void APrivilegeUploadBecomesTunnelPrivileges()
        {
            // Two records for cards 0x7001 and 0x7002, which are 28673 and 28674 in the query
            // below. The join requires each to have an EMPLOYEE whose CARDID equals the card.
            var body = new[] { 0x7001u, 0x7002u }.SelectMany(card => new PriInfo { cardNo = card, name = "P" + card, password = "1234" }.ToBytes()).ToArray();
            server.Controller.Send(PackageType.UploadPri, NewAccessServer.Door, body);

            var ack = server.Controller.Expect(PackageType.UploadPri + 0x80);
            Assert.Equal(new byte[] { 1, 0, 0, 0, 0 }, ack.body);
            Assert.Equal("2", Convert.ToString(NewAccessServer.Scalar(
                "select count(*) from TUNNEL_PRI p join EMPLOYEE e on e.WI=p.WI where p.TUNNEL_ID=@p0 and p.CARDNO in (28673, 28674) and e.CARDID=p.CARDNO", server.TunnelId)));

            // The same card and finger uploaded again match their holder: no exception row.
            string exceptions = "select count(*) from " + ServerInfo.Instance.ExceptionTableName;
            // The first upload of this finger record creates its holder. The exception count is
            // taken only after that, so the second identical upload must add no exception row.
            byte[] withFinger = new PriInfo { cardNo = 0x7003, fingerCrc = 0x55, name = "F", password = "1234" }.ToBytes();
            server.Controller.Send(PackageType.UploadPri, NewAccessServer.Door, withFinger);
            server.Controller.Expect(PackageType.UploadPri + 0x80);
            object before = NewAccessServer.Scalar(exceptions);
            server.Controller.Send(PackageType.UploadPri, NewAccessServer.Door, withFinger);
            server.Controller.Expect(PackageType.UploadPri + 0x80);
            Assert.Equal(before, NewAccessServer.Scalar(exceptions));
        }

        [Fact]
        public void AClientsTunnelPrivilegeReachesTheControllerAsAPrivilegePackage()
        {
            // A new WI is chosen as max + 1, so it cannot collide with existing employees.
            int wi = Convert.ToInt32(NewAccessServer.Scalar("select coalesce(max(WI),0)+1 from EMPLOYEE"));
            NewAccessServer.Db.localRequestOk("insert into EMPLOYEE(WI,NM,CARDID) values(@wi,'Z',@card)", new Dictionary<string, object> { { "wi", wi }, { "card", 0x00ABCDEF } });
            string sql = string.Format("insert into TUNNEL_PRI (WI,TUNNEL_ID,CARDNO,PWD) values ({0},{1},{2},'9')", wi, server.TunnelId, 0x00ABCDEF);
            // The row is written directly, and the same SQL is then handed to handleRequest as a
            // client would send it. The manual sync command, with umn admin, makes the server push
            // a PriCmd frame.
            Assert.True(NewAccessServer.Db.localRequestOk(sql));
            server.Devices.handleRequest(Sql(sql));
            server.Devices.handleRequest(Command(PackageType.MANUAL_PRI_SYNC_PACKAGE, "<umn>admin</umn>"));

            var pri = server.Controller.Expect(PackageType.PriCmd);
            Assert.Equal(NewAccessServer.Door, pri.header[4]);
            // The body is made of 64-byte records. One of them must begin with 0xA2 followed by
            // the card in big-endian order, 00 AB CD EF, unlike the little-endian card in
            // EventRecord.
            Assert.Equal(0, pri.body.Length % 64);
            Assert.Contains(Enumerable.Range(0, pri.body.Length / 64),
                i => pri.body[i * 64] == 0xA2 && pri.body.Skip(i * 64 + 1).Take(4).SequenceEqual(new byte[] { 0, 0xAB, 0xCD, 0xEF }));
            // After the status byte 1, the bytes 78 56 34 12 read little-endian give 0x12345678,
            // which must appear as the tunnel's PRINUM.
            server.Controller.Send(PackageType.ACK_DeletePri, NewAccessServer.Door, new byte[] { 1, 0x78, 0x56, 0x34, 0x12 });
            NewAccessServer.WaitFor(0x12345678, "select PRINUM from ACCESS_TUNNEL where TUNNEL_ID=@p0", server.TunnelId);
        }

        [Fact]
        public void ARemoteUnlockReachesTheControllerAndItsAckUpdatesTunnelCmd()
        {
            // etm identifies this command row later. The row is inserted with ACK 254 and must
            // reach ACK_SUCCESS after the controller's ack.
            long etm = CommonHandler.DateTimeTolong(DateTime.Now);
            string sql = string.Format("insert into tunnel_cmd (tunnel_id, etm, CMD_TYPE, ack, di, tunnel_index) values ({0}, {1}, {2}, 254, {3}, {4})",
                server.TunnelId, etm, (int)PackageType.What_LianDongUnLock, server.Di, NewAccessServer.Door);
            Assert.True(NewAccessServer.Db.localRequestOk(sql));
            server.Devices.handleRequest(Sql(sql));

            // The unlock body is a single byte, the door index.
            var unlock = server.Controller.Expect(PackageType.What_LianDongUnLock);
            Assert.Equal(new byte[] { NewAccessServer.Door }, unlock.body);
            server.Controller.Send(PackageType.ACK_UnlockInstruction, NewAccessServer.Door, new byte[] { 1 });
            NewAccessServer.WaitFor((int)ZenteRia.NewAccess.Package.Send.AckType.ACK_SUCCESS, "select ACK from TUNNEL_CMD where ETM=@p0", etm);
        }

        [Fact]
        public void ASyncedPasswordIsStoredEvenWhereTheDoorHasNoPasswordRow()
        {
            // Password rows are removed first, so storing the synced passwords has to insert new
            // rows rather than update existing ones.
            NewAccessServer.Db.localRequestOk("delete from TUNNEL_PASSWORD where TUNNEL_ID=@p0", new Dictionary<string, object> { { "p0", server.TunnelId } });
            // Two 8-byte NUL-padded ASCII fields. The first is stored as PASSWORD_TYPE 1 and the
            // second as type 2.
            var body = System.Text.Encoding.ASCII.GetBytes("1234\0\0\0\05678\0\0\0\0");
            server.Controller.Send(PackageType.SyncPublicPassword, NewAccessServer.Door, body);

            server.Controller.Expect(PackageType.SyncPublicPassword + 0x80);
            Assert.Equal("1234", NewAccessServer.Scalar("select PWD from TUNNEL_PASSWORD where TUNNEL_ID=@p0 and PASSWORD_TYPE=1", server.TunnelId));
            Assert.Equal("5678", NewAccessServer.Scalar("select PWD from TUNNEL_PASSWORD where TUNNEL_ID=@p0 and PASSWORD_TYPE=2", server.TunnelId));
        }

        [Fact]
        public void AComboEntryKeepsTheFingerOfTheCardHolder()
        {
            int wi = Convert.ToInt32(NewAccessServer.Scalar("select coalesce(max(WI),0)+1 from EMPLOYEE"));
            NewAccessServer.Db.localRequestOk("insert into EMPLOYEE(WI,NM,CARDID,FINGERID) values(@wi,'C',@card,@finger)", new Dictionary<string, object> { { "wi", wi }, { "card", 0x00C0FFEE }, { "finger", 0x11 } });
            var cards = new Dictionary<uint, Employee>();
            var fingers = new Dictionary<uint, Employee>();
            AccessEmployeeService.Instance.fillEmployeeDic(cards, fingers);

            // Card 0x00C0FFEE with the unknown finger 0x22 must resolve to the card holder. The
            // holder keeps finger 0x11, stored as 17, and 0x22 is not added to the finger map.
            var employee = AccessEmployeeService.Instance.getEmployeeByCardIdOrFingerId(0x00C0FFEE, 0x22, cards, fingers);
            Assert.Equal(wi, employee.wi);
            Assert.Equal(0x11u, employee.fingerId);
            Assert.False(fingers.ContainsKey(0x22));
            Assert.Equal("17", Convert.ToString(NewAccessServer.Scalar("select FINGERID from EMPLOYEE where WI=@p0", wi)));
        }

        [Fact]
        public void AFrameWithAWrongCrcIsDroppedAndASplitFrameIsJoined()
        {
            // Flipping the last CRC byte makes the frame fail its check, so event 0x5001 must
            // never be stored. The sleeps give the server time to handle the bad frame and then
            // the first 20 bytes of the good frame, split inside the header, before the rest
            // arrives.
            byte[] bad = server.Controller.Frame(PackageType.ACK_GetEvent, NewAccessServer.Door, EventRecord(0x31, 0x5001));
            bad[bad.Length - 1] ^= 0xFF;
            server.Controller.Send(bad);
            Thread.Sleep(300);
            byte[] good = server.Controller.Frame(PackageType.ACK_GetEvent, NewAccessServer.Door, EventRecord(0x32, 0x5002));
            server.Controller.Send(good.Take(20).ToArray());
            Thread.Sleep(300);
            server.Controller.Send(good.Skip(20).ToArray());

            server.Controller.Expect(PackageType.UpEvent);
            string count = "select count(*) from " + ServerInfo.Instance.EventTableName + " where DI=@p0 and EC=@p1";
            NewAccessServer.WaitFor(1, count, server.Di, 0x5002);
            Assert.Equal("0", Convert.ToString(NewAccessServer.Scalar(count, server.Di, 0x5001)));
        }
    }
}
