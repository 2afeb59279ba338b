/*
 * Tests the database layer on the file that TestDatabase.Init prepares: creation with seed rows,
 * raising an older version stamp with backup and shadow files, parameterized queries, queued and
 * batched writes, and backup and restore. Each test calls Init first, sends statements through the
 * DataBaseRequestHandleCenter singleton, does file-level work through DbManagement, and uses its
 * own bm ai values.
 */
using System;
using System.Collections.Generic;
using System.IO;
using NormeTec;
using SysaniaCommon;
using Xunit;

namespace ZenteRia.Tests
{
    public class DatabaseTests
    {
        private static DataBaseRequestHandleCenter Db => DataBaseRequestHandleCenter.Instance;

        [Fact]
        public void LoadNormeTecCreatesTheDatabaseThenBacksItUpAndShadowsIt()
        {
            TestDatabase.Init();
            Assert.True(File.Exists(Path.Combine(ApplicationFilePath.DataPath, "sysaniaData.adf")));
            // The new database is seeded with one serverinfo row and an admin whose stored psw is
            // the MD5 of "admin", the same hash TestClient logs in with.
            Assert.Equal(1, Db.localRequestDataTable("select * from serverinfo").Rows.Count);
            var admin = Db.localRequestDataTable("select psw from usr where unm='admin'");
            Assert.Equal(EncodeAndDecode.createMD5("admin"), admin.Rows[0][0].ToString());

            // A database stamped by an older build keeps its data and takes this build's version.
            Assert.True(Db.localRequestOk("update serverinfo set dbversion='0.0.0.1'"));
            Assert.True(Db.localRequestOk("insert into bm(ai,ar,ag) values(401,0,1)"));
            Assert.True(DbManagement.Instance.loadNormeTec());
            Assert.Equal(1, Db.localRequestDataTable("select ai from bm where ai=401").Rows.Count);
            Assert.Equal(typeof(DbManagement).Assembly.GetName().Version.ToString(), Db.localRequestDataTable("select dbversion from serverinfo").Rows[0][0].ToString());
            // The backup is named after the local date of the run as yyyy-MM-dd.abk and sits
            // beside the shadow file sysania.shd.
            Assert.True(File.Exists(Path.Combine(DbManagement.Instance.BackUpDir, DateTime.Now.ToString("yyyy-MM-dd") + ".abk")));
            Assert.True(File.Exists(Path.Combine(DbManagement.Instance.BackUpDir, "sysania.shd")));
        }

        [Fact]
        public void QueriesTakeParametersAndQueuedStatementsAreWrittenInOneBatch()
        {
            TestDatabase.Init();
            // Both overloads queue statements, and doInsertDataBase then writes them.
            Db.localInsertDataBase(new List<string> { "insert into bm(ai,ar,ag) values(501,0,1)", "insert into bm(ai,ar,ag) values(502,0,1)" });
            Db.localInsertDataBase("insert into bm(ai,ar,ag) values(503,0,1)");
            Db.doInsertDataBase();
            // The dictionary key is the parameter name without its @; with low 501 the query is
            // expected to return 501, 502 and 503.
            var rows = Db.localRequestDataTable("select ai from bm where ai>=@low order by ai", new Dictionary<string, object> { { "low", 501 } });
            Assert.Equal(3, rows.Rows.Count);

            // A batch with a failing statement writes nothing.
            Assert.False(Db.ExecuteBatch(new List<string> { "insert into bm(ai,ar,ag) values(504,0,1)", "insert into nosuchtable values(1)" }));
            Assert.Equal(0, Db.localRequestDataTable("select ai from bm where ai=504").Rows.Count);
        }

        [Fact]
        public void ABackupRestoresWithReStoreDatabase()
        {
            TestDatabase.Init();
            Assert.True(Db.localRequestOk("insert into bm(ai,ar,ag) values(601,0,1)"));
            var file = Path.Combine(Path.GetTempPath(), "zenteria-test.abk");
            File.Delete(file);
            Assert.True(DbManagement.Instance.BackupDataBase(file));
            // Row 601 is deleted after the backup, so its return proves that the restore worked.
            Assert.True(Db.localRequestOk("delete from bm where ai=601"));

            // As Main.doServerBusy does before a restore: the queued writes stop and are flushed.
            ApplicationInfo.RunApplication = false;
            Db.doInsertDataBase();
            try
            {
                Assert.True(DbManagement.Instance.ReStoreDatabase(file));
            }
            finally
            {
                // RunApplication is static, so leaving it false would carry into the tests that
                // run later.
                ApplicationInfo.RunApplication = true;
            }
            Assert.Equal(1, Db.localRequestDataTable("select ai from bm where ai=601").Rows.Count);
        }
    }
}
