/*
 * These tests drive the program's forms and model classes against the one test database that
 * TestDatabase.Init builds per run. They share that database and the singletons
 * DataBaseRequestHandleCenter.Instance and ServerInfo.Instance, so a value one test writes is seen
 * by the next; the assembly runs tests one at a time. answering runs a call while a timer closes
 * each modal dialog it raises, so code that shows message boxes returns instead of waiting for a
 * user. StartTests copies the build output to a temporary folder and starts the main form in an
 * AppDomain of its own, reading the results back through that domain's data slots.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using NormeTec;
using Xunit;
using ZenteRia.Model;

namespace ZenteRia.Tests
{
    public class MainTests
    {
        /// <summary>
        /// Every query and check in these tests goes through this one shared handler.
        /// </summary>
        private static DataBaseRequestHandleCenter Db => DataBaseRequestHandleCenter.Instance;

        /// <summary>
        /// Runs action while a timer on this thread closes each modal dialog it opens, message
        /// boxes included, and records their text.
        /// </summary>
        internal static T answering<T>(List<string> shown, Func<T> action)
        {
            // A WinForms timer ticks through this thread's message loop, so it fires while the
            // action is pumping messages, such as inside a modal dialog's own loop; the using
            // block stops and disposes it once the action returns.
            using (var timer = new Timer { Interval = 100 })
            {
                timer.Tick += (s, e) =>
                {
                    // ToList takes a snapshot first, because closing a form changes
                    // Application.OpenForms while it is being walked; forms that are not modal are
                    // left open.
                    foreach (Form form in Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToList())
                    {
                        // Mono keeps a message box's text in this field.
                        var text = form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
                        // If the field is absent, GetField returns null and the form's caption is
                        // recorded instead; a null field value also falls back to the caption.
                        shown.Add((string)text?.GetValue(form) ?? form.Text);
                        // Closing the dialog ends its modal loop, so the call that opened it
                        // carries on.
                        form.Close();
                    }
                };
                timer.Start();
                return action();
            }
        }

        [Fact]
        public void TheLicenceCheckRefusesAnAuthorizationStoredThroughRegisterForm()
        {
            // Init does its work only once per run; later calls return at once.
            TestDatabase.Init();
            Assert.True(ServerInfo.Instance.loadServerInfo());
            var shown = new List<string>();
            using (var main = new Main())
            {
                // Before any authorization is stored, the check fails; any dialog it raises is
                // closed and its text recorded.
                Assert.False(answering(shown, main.checkRegister));

                var form = new RegisterForm();
                // Input that is only a space is refused and nothing is stored.
                Assert.False(form.save(" "));
                Assert.True(form.save("AUTH-1"));
                Assert.True(form.bSuccess);
                Assert.Equal("AUTH-1", Db.localRequestDataTable("select authorization from serverinfo").Rows[0][0].ToString());

                // The reload is needed so that ServerInfo sees the value just written to
                // serverinfo.
                Assert.True(ServerInfo.Instance.loadServerInfo());
                Assert.False(answering(shown, main.checkRegister));
                // The last dialog recorded must be the licence error text, which shows that the
                // stored value was read and then refused.
                Assert.Equal("授权码错误", shown.Last());
            }
        }

        [Fact]
        public void PrivilegeDataExportedToAFileIsImportedBack()
        {
            TestDatabase.Init();
            // The tunnel row comes first so that the privilege row below has a tunnel_id to refer
            // to.
            Assert.True(Db.localRequestOk("insert into access_tunnel(tunnel_id, di, tunnel_index) values(9001, 9001, 1)"));
            Assert.True(Db.localRequestOk("insert into tunnel_pri(pri_id, wi, tunnel_id, cardno) values(9001, 1, 9001, 12345)"));
            var file = Path.Combine(Path.GetTempPath(), "zenteria-pri.xml");
            Assert.True(ExporePriDataV2.export(file));
            // The target path lies under a file rather than a folder, so it cannot be written;
            // export is expected to return false rather than throw.
            Assert.False(ExporePriDataV2.export(Path.Combine(file, "unwritable.xml")));
            // Deleting the row means that only the import can bring the card number back.
            Assert.True(Db.localRequestOk("delete from tunnel_pri where pri_id=9001"));

            Assert.True(ImportPriDataV2.import(file));
            Assert.Equal("12345", Db.localRequestDataTable("select cardno from tunnel_pri where pri_id=9001").Rows[0][0].ToString());

            // The wrong file: not read as privilege data, and the tables stay as they were.
            var wrong = Path.Combine(Path.GetTempPath(), "garbage.xml");
            File.WriteAllText(wrong, "not a privilege file");
            // A file that is not privilege data makes import return false, and the row restored
            // above must keep its value.
            Assert.False(ImportPriDataV2.import(wrong));
            Assert.Equal("12345", Db.localRequestDataTable("select cardno from tunnel_pri where pri_id=9001").Rows[0][0].ToString());
        }

        [Fact]
        public void TheVendorCodeIsEnteredThenChangedOnlyWithTheCurrentOne()
        {
            TestDatabase.Init();
            var input = new InputCode();
            Assert.False(input.accept(""));
            // A four-digit code is accepted and kept in input.id, which is then stored through
            // updaeCode.
            Assert.True(input.accept("1234"));
            Assert.True(ServerInfo.Instance.updaeCode(input.id));
            Assert.True(ServerInfo.Instance.loadServerInfo());
            Assert.Equal(1234, ServerInfo.Instance.code);

            var update = new UpdateCode();
            // A current code that does not match the stored one (999 against 1234) is refused, so
            // the code stays unchanged.
            Assert.False(update.accept("999", "5678"));
            Assert.True(update.accept("1234", "5678"));
            Assert.Equal(5678, update.id);
        }

        [Fact]
        public void AnEventLinkedToACameraIsStoredInEd()
        {
            TestDatabase.Init();
            var form = new EventCarmeraManagement();
            var events = Db.localRequestDataTable("select et, ed, ct from ed where et=241");
            // Only ct is set in the row read back for event 241; the test expects save to write it
            // and also to set rc to 1.
            events.Rows[0]["ct"] = 1;
            Assert.True(form.save(events));
            Assert.True(form.bchange);
            var row = Db.localRequestDataTable("select ct, rc from ed where et=241").Rows[0];
            Assert.Equal("1", row["ct"].ToString());
            Assert.Equal("1", row["rc"].ToString());
        }
    }

    /// <summary>
    /// The whole program's start, last of all tests (DatabaseTestsFirst): the program shares the
    /// machine's backup folder and shadow file with the test database.
    /// </summary>
    public class StartTests
    {
        [Fact]
        public void OnAnEmptyDataFolderTheStartCreatesTheDatabaseAndStopsAtTheLicenceCheck()
        {
            // The program runs from a copy of this folder with an empty data folder, in a domain
            // of its own so that its services go with it.
            var folder = Path.Combine(Path.GetTempPath(), "zenteria-start");
            // The backup folder is shared with the test database, so it is emptied before the
            // program makes its own.
            foreach (var file in Directory.GetFiles(DbManagement.Instance.BackUpDir))
                File.Delete(file);
            if (Directory.Exists(folder))
                Directory.Delete(folder, true);
            var bin = AppDomain.CurrentDomain.BaseDirectory;
            // Everything in the output folder is copied except the database files under data and
            // anything under log, so the program starts on an empty data folder.
            foreach (var file in Directory.GetFiles(bin, "*", SearchOption.AllDirectories).Where(f => !f.Contains(Path.DirectorySeparatorChar + "data" + Path.DirectorySeparatorChar + "sysaniaData") && !f.Contains(Path.DirectorySeparatorChar + "log" + Path.DirectorySeparatorChar)))
            {
                // The path is made relative to bin and then put under the new folder: bin/x/y.dll
                // becomes zenteria-start/x/y.dll.
                var target = Path.Combine(folder, file.Substring(bin.Length).TrimStart(Path.DirectorySeparatorChar));
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(file, target);
            }
            // ApplicationBase points the new domain at the copy, so its assemblies and data paths
            // come from there.
            var domain = AppDomain.CreateDomain("start", null, new AppDomainSetup { ApplicationBase = folder });
            try
            {
                domain.DoCallBack(start);
                Assert.True(File.Exists(Path.Combine(folder, "data", "sysaniaData.adf")));
                // The first dialog must carry one of the two licence messages: that of an
                // unregistered server or that of a wrong code.
                Assert.Contains(((string[])domain.GetData("shown")).First(), new[] { "服务器未注册", "授权码错误" });
                Assert.True((bool)domain.GetData("loading"));
                // Once the start stops at the licence check, only these menu entries are enabled,
                // listed in menu order.
                Assert.Equal("服务器设置,更改授权码,查看日志,修复数据库,测试清理,事件上报映射,退出系统", domain.GetData("enabled"));
            }
            finally
            {
                // Unloading the domain takes the program's services and open database files with
                // it, even if an assertion fails.
                AppDomain.Unload(domain);
            }
        }

        /// <summary>
        /// This runs inside the child domain; it is static, so DoCallBack has no instance to carry
        /// across.
        /// </summary>
        private static void start()
        {
            var shown = new List<string>();
            var main = new Main();
            // Show starts the program's loading, and answering closes each dialog it raises, the
            // licence message among them.
            MainTests.answering(shown, () => { main.Show(); return true; });
            var menu = (ContextMenuStrip)typeof(Main).GetField("contextMenuStrip1", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(main);
            var domain = AppDomain.CurrentDomain;
            // Only an array of strings, a bool and a string go into the domain data, so each
            // crosses the domain boundary as a copy.
            domain.SetData("shown", shown.ToArray());
            domain.SetData("loading", typeof(Main).GetField("loading", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(main));
            domain.SetData("enabled", string.Join(",", menu.Items.OfType<ToolStripMenuItem>().Where(i => i.Enabled).Select(i => i.Text)));
        }
    }
}
