/*
 * These tests check model classes against the test database: ServerInfo's created row and its
 * updates, the event definitions in ed, and client SQL text parsed into a message that runs its
 * statement and writes its reply. Each test calls TestDatabase.Init first, because the database is
 * created only on the first call.
 */
using MidaNo.Message;
using ZenteRia.Model;
using ZenteRia.Model.Event;
using Xunit;

namespace ZenteRia.Tests
{
    public class ModelTests
    {
        [Fact]
        public void ServerInfoReadsTheCreatedRowAndReadsBackItsUpdates()
        {
            TestDatabase.Init();
            var info = ServerInfo.Instance;
            Assert.True(info.loadServerInfo());
            // These values are the ones in the row that database creation writes.
            Assert.Equal(60110, info.TcpPort);
            Assert.Equal(60110, info.UdpPort);
            Assert.True(info.importEventAutoTerminate);
            string registerCode = info.registerCode;
            Assert.False(string.IsNullOrEmpty(registerCode));
            Assert.StartsWith("H20", info.EventTableName);

            info.TcpPort = 60120;
            info.UdpPort = 60121;
            info.importEventAutoTerminate = false;
            Assert.True(info.updateServerPortAndAutoTerminate());
            Assert.True(info.updaeCode(42));
            // The values are loaded again so that the checks below read what the database holds,
            // not the fields that were just set.
            Assert.True(info.loadServerInfo());
            Assert.Equal(60120, info.TcpPort);
            Assert.Equal(60121, info.UdpPort);
            Assert.False(info.importEventAutoTerminate);
            Assert.Equal(42, info.code);
            // The register code is made once and kept.
            Assert.Equal(registerCode, info.registerCode);

            // The defaults are written back because ServerInfo and the database are shared with
            // later tests.
            info.TcpPort = info.UdpPort = 60110;
            info.importEventAutoTerminate = true;
            Assert.True(info.updateServerPortAndAutoTerminate());
            Assert.True(info.updaeCode(0));
        }

        [Fact]
        public void EventDefinitionsLoadFromED()
        {
            TestDatabase.Init();
            // The dictionary is filled from ed by this call and has to be loaded before any
            // lookup.
            SysaniaEvent.loadEventDefineInfoDic();
            Assert.Equal("设备下线", SysaniaEvent.eventDefineInfoDic[241].ed);
            Assert.Equal(EventLevel.ImportantEvent, SysaniaEvent.getEventLevel(241));
            // An event number that ed does not hold, such as -5, gives EventLevel.All.
            Assert.Equal(EventLevel.All, SysaniaEvent.getEventLevel(-5));
        }

        [Fact]
        public void ClientSqlTextParsesIntoItsMessageAndTheReplyIsWritten()
        {
            TestDatabase.Init();
            // Each :name in the statement takes its value from the tag with that name: :tid
            // becomes @tid with value "3", and etm is read as a long.
            var request = new InputSqlNoInqueryMessage("<Command><RequestID>7</RequestID><RequestType>请求操作</RequestType>"
                + "<Sql>insert into TUNNEL_CMD(TUNNEL_ID,etm,CMD_TYPE,ack,UNM,DI) values(:tid,:etm,33,255,'t',1)</Sql>"
                + "<tid>3</tid><etm>20261213120000</etm></Command>");
            Assert.True(request.validateData());
            Assert.Equal(7, request.Ri);
            Assert.Contains("values(@tid,@etm,33", request.SourceData);
            Assert.Equal("3", request.Parms["tid"]);
            Assert.Equal(20261213120000L, request.getEmt());
            object result = request.getResult();
            // The reply repeats the request's ID and type and wraps the statement's result, here
            // True.
            request.responseMessage.fillData(result);
            Assert.Contains("<RequestID>7</RequestID>", request.responseMessage.Message);
            Assert.Contains("<RequestType>请求操作</RequestType>", request.responseMessage.Message);
            Assert.Contains("<Result>True</Result>", request.responseMessage.Message);

            // The query finds the row inserted above through the same etm, so it depends on that
            // insert.
            var query = new InputSqlInqueryMessage("<Command><RequestID>8</RequestID><RequestType>请求查询</RequestType>"
                + "<Sql>select TUNNEL_ID from TUNNEL_CMD where etm=:etm</Sql><etm>20261213120000</etm></Command>");
            Assert.True(query.validateData());
            query.responseMessage.fillData(query.getResult());
            Assert.Contains("<Record><TUNNEL_ID>3</TUNNEL_ID></Record>", query.responseMessage.Message);
        }
    }
}
