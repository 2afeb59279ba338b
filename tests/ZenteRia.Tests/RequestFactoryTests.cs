/*
 * Each test turns a client statement into a message, lets RequestFactoryManagement choose a
 * factory for it, and checks what DeviceManagement would act on: the flags, the listed device IDs,
 * the message to clients and the requests built for one device. Most of these tests need no
 * database; the finger test reads and writes rows, and so calls TestDatabase.Init first. Devices
 * are built with only di set, apart from the one whose reader data the finger test sets.
 */
using System.Collections.Generic;
using System.Linq;
using MidaNo;
using MidaNo.Message;
using MidaNo.Request;
using MidaNo.RequestFactory;
using MidaNo.RequestFactory.PackageRequestFactory;
using NormeTec;
using Xunit;
using ZenteRia.Model.Message;
using ZenteRia.Model.RequestFactory;
using ZenteRia.NewAccess.Package.Send;
using ZenteRia.NewAccess.RequestFactory;

namespace ZenteRia.Tests
{
    /// <summary>
    /// A client's statement, after it ran, goes through RequestFactoryManagement as
    /// DeviceManagement.handleRequest passes it; the factory's flags, message and requests are
    /// what DeviceManagement acts on.
    /// </summary>
    public class RequestFactoryTests
    {
        private static DataBaseRequestHandleCenter Db => DataBaseRequestHandleCenter.Instance;

        /// <summary>The client's text for a statement, with one tag per :parameter.</summary>
        private static RequestFactoryBase Factory(string sql, string parms = "")
        {
            var message = new InputSqlNoInqueryMessage("<Command><RequestType>请求操作</RequestType><RequestID>1</RequestID><Sql>"
                + sql + "</Sql>" + parms + "</Command>");
            Assert.True(message.validateData());
            return RequestFactoryManagement.GetRequestFactory(message);
        }

        private static AccessDevice Device(int di)
        {
            // An AccessDevice with only its number set is enough for getRequest in these tests.
            return new AccessDevice { di = di };
        }

        [Fact]
        public void ADeviceInsertAddsTheDeviceAndADeleteRemovesIt()
        {
            var insert = Factory("insert into device (dnm, ai) values ('door', 1)");
            Assert.True(insert.AddDevice);
            Assert.IsType<OutputRegionTreeMessage>(insert.OutPutMessage);

            // The device number 7 is taken from the where clause and is also the Result in the
            // message to clients.
            var delete = Factory("delete from device where di=7");
            Assert.True(delete.deleteDevice);
            Assert.Equal(new List<int> { 7 }, delete.requestIDList);
            Assert.IsType<OutputDeleteDeviceMessage>(delete.OutPutMessage);
            Assert.Contains("<Result>7</Result>", delete.OutPutMessage.Message);
        }

        [Fact]
        public void APrivilegeInsertGoesToItsDeviceWithParametersAndQuotedValues()
        {
            // :di takes 5 from the <di> tag, and that value decides which device is listed.
            var factory = Factory("insert into accesspri (di, id, idtype) values (:di, '1234', 1)", "<di>5</di>");
            // the id must read as 1234 (the quote and the space taken off), or no device is listed
            Assert.Equal(new List<int> { 5 }, factory.requestIDList);
            Assert.IsType<InsertAccessPriRequest>(Assert.Single(factory.getRequest(Device(5))));
        }

        [Fact]
        public void ATimeGroupUpdateGoesToAllControllers()
        {
            var factory = Factory("update timegroup set start1=800 where ti=3");
            Assert.True(factory.bAllController);
            // A single UpdateTimeGroupRequest is built, and its group 3 is read from the where
            // clause.
            var request = Assert.IsType<UpdateTimeGroupRequest>(Assert.Single(factory.getRequest(Device(1))));
            Assert.Equal(3, request.currentGroup);
        }

        [Fact]
        public void APasswordUpdateOfTheFingerChannelUpdatesTheFingerPassword()
        {
            // pt=1 picks the finger password request instead of another password request.
            var factory = Factory("update access_pwd set ps1='1234' where di=6 and pt=1");
            Assert.Equal(new List<int> { 6 }, factory.requestIDList);
            Assert.IsType<UpdateFingerPasswordRequest>(Assert.Single(factory.getRequest(Device(6))));
        }

        [Fact]
        public void AFingerInsertQueuesADownloadOnTheFingerTunnelsOfThePersonsDevices()
        {
            TestDatabase.Init();
            // The privilege row gives device 8 an id made of SysaniaServerInfo.FingerID plus the
            // person's wi of 21; through it, the factory finds which devices hold that person.
            Assert.True(Db.localRequestOk("insert into accesspri (di, id) values (8, @id)", new Dictionary<string, object> { { "id", SysaniaServerInfo.FingerID + 21 } }));
            Assert.True(Db.localRequestOk("insert into fingerdata (wi, fi, datatype) values (21, 1, 0)"));

            var factory = Factory("insert into fingerdata (wi, fi, datatype) values (21, 1, 0)");
            // Device 8 is listed through the privilege row inserted above, not through anything in
            // the statement itself.
            Assert.Equal(new List<int> { 8 }, factory.requestIDList);
            var device = Device(8);
            // The device is given reader data; the request built after it targets tunnel 2.
            device.updateReader(new byte[] { 0, 2, 0, 0, 0 }, 0, true);
            var request = Assert.IsType<FingerRequest>(Assert.Single(factory.getRequest(device)));
            Assert.Equal(2, request.Tunnel);
            var job = Db.localRequestDataTable("select ti, ci, ack from t_fingerrequest where di=8 and wi=21 and fi=1").Rows.Cast<System.Data.DataRow>().Single();
            // Tunnel, command and ack are joined into one string, so a mismatch shows all three at
            // once; the queued job must be a finger download with ack 255.
            Assert.Equal("2|" + (int)FingerControlType.DownloadFinger + "|255", job["ti"] + "|" + job["ci"] + "|" + job["ack"]);
        }

        [Fact]
        public void ARemoteControlRowInChtGoesToItsDevice()
        {
            // The device number 9 is taken from the di column of the values list.
            var factory = Factory("insert into cht(di,ct,cp1,cp2,cp3,cp4,cp5,cp6,etm,unm) values(9,2,1,0,0,0,0,0,20261213120000,'op')");
            Assert.Equal(new List<int> { 9 }, factory.requestIDList);
            Assert.IsType<RemoteControlRequest>(Assert.Single(factory.getRequest(Device(9))));
        }

        [Fact]
        public void AConfirmEventDeleteTellsTheClients()
        {
            var factory = Factory("delete from confirmevent where di=4");
            Assert.IsType<OutputConfrimEventMessage>(factory.OutPutMessage);
            Assert.Contains("<Result>4</Result>", factory.OutPutMessage.Message);
            // Deleting confirmation events only informs the clients; no device request is built.
            Assert.False(factory.haveRequest);
        }

        [Fact]
        public void TheServerMoveSendsARedirectToTheListedDevices()
        {
            var move = new RedirectServerRequestFactory("127.0.0.1", 60111);
            move.requestIDList.AddRange(new[] { 3, 4 });
            // A RedirectServerRequestFactory is itself a factory, so GetRequestFactory returns the
            // same object; its device list is filled by the caller.
            var factory = RequestFactoryManagement.GetRequestFactory(move);
            Assert.Same(move, factory);
            Assert.True(factory.haveRequest);
            Assert.IsType<RedirectServerRequest>(Assert.Single(factory.getRequest(Device(3))));
        }

        [Fact]
        public void ARemoteUnlockCommandBecomesAnUnlockPackageForItsTunnel()
        {
            // For a non-SQL request, PackageType chooses the package, while tunnelID and etm
            // become its fields.
            var message = new InputNonSqlMessage("<Command><RequestType>非SQL请求</RequestType><RequestID>2</RequestID><Sql>12</Sql>"
                + "<PackageType>UNLOCKING_PACKAGE</PackageType><tunnelID>3</tunnelID><etm>20261213120000</etm></Command>");
            Assert.True(message.validateData());
            // The test expects getResult to report true for this message.
            Assert.Equal(true, message.getResult());

            var factory = Assert.IsAssignableFrom<NewAccessNonRequestFactoryBase>(RequestFactoryManagement.GetRequestFactory(message));
            var package = Assert.IsType<SendTheRemoteUnlockPackage>(Assert.Single(factory.requestList));
            Assert.Equal(3, package.tunnelId);
            Assert.Equal(20261213120000, package.etm);
        }
    }
}
