/*
 * Runs a tray-only server form. On load it reads shared configuration, opens the database and
 * checks registration, then starts a UDP device service and a TCP client service that pass
 * requests and messages to each other. A background timer forwards queued device messages to
 * clients every two seconds and starts a nightly backup. The tray menu opens settings and
 * maintenance dialogs. Most of these stay disabled until startup succeeds, and those that change
 * stored data put the server into a busy state and then restart the whole process.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Windows.Forms;

using System.Threading;
using System.IO;
using System.Reflection;

using Microsoft.Win32;

using ZenteRia.Model;
using ZenteRia.Model.Message;
using SysaniaCommon;
using NormeTec;
using FenroRia;
using MidaNo.Message;
using MidaNo.RequestFactory.PackageRequestFactory;
using MidaNo.HY;
using ZenteRia.NewAccess;
using ZenteRia.IPCamera;
using ZenteRia.Config;
using ZenteRia.DahuaAcess;

namespace ZenteRia
{
    public partial class Main : Form
    {
        /// <summary>
        /// Created in startLoad once the database opens; it stays null if the database load fails,
        /// which is why clean checks for null.
        /// </summary>
        ClientManagement clientManagement;
        DeviceManagement deviceManagement;

        DbHelper DoNormeTec = DataAccess.helper;

        DbManagement dbManagement = new DbManagement();

        /// <summary>
        /// Stays true until every step of startLoad succeeds. Any early return leaves it true, so
        /// menu items stay disabled and the exit handler skips cleanup.
        /// </summary>
        bool loading = true;

        /// <summary>
        /// Created only after both services load, so PostMessage can rely on deviceManagement and
        /// clientManagement being non-null.
        /// </summary>
        System.Threading.Timer timer = null;

        /// <summary>
        /// Starts two days in the past, so the first tick during the 1 AM hour passes the
        /// more-than-one-hour check in PostMessage and runs a backup.
        /// </summary>
        DateTime lastBackTime = DateTime.Now.AddDays(-2);

        /// <summary>
        /// Set only when the registration check fails during startLoad, so Main_Load enables the
        /// authorization item and its click handler re-runs startup after a successful
        /// registration.
        /// </summary>
        bool needShowRegisterItem = false;

        public Main()
        {
            InitializeComponent();

            // Logger file mode is set here, before Main_Load writes the first log line.
            SysaniaCommon.Log.FileLogger.setMutilFile = false;

        }

        private void Main_Load(object sender, EventArgs e)
        {
            // Registered first, so a shutdown at any later point still writes the closing line to
            // error.log.
            Application.ApplicationExit += new EventHandler(Application_ApplicationExit);

            Logger.Info("系统启动！");

            // All three configuration singletons read the same config.ini. They must be
            // initialized before startLoad and the subsystem inits below read their values.
            AppConfig.Instance.init(Path.Combine(ApplicationFilePath.configPath, "config.ini"));
            MidaNo.Config.Instance.init(Path.Combine(ApplicationFilePath.configPath, "config.ini"));
            NewAccessConfig.Instance.init(Path.Combine(ApplicationFilePath.configPath, "config.ini"));

            Logger.DebugMode = AppConfig.Instance.DebugModel;

            startLoad();

            // Menus are enabled only when startup finished. refreshItem(false) also disables the
            // exit item, so the next line turns exit back on so the tray can always close the
            // program.
            refreshItem(!loading);
            退出系统ToolStripMenuItem.Enabled = true;

            if (needShowRegisterItem)
                更改授权码ToolStripMenuItem.Enabled = true;

            // When the registry value under this key is "0", the tray tooltip gets a different
            // title. If the key is absent, the designer text stays.
            RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\alandserver\settings");
            if (key != null)
            {
                if (key.GetValue("isaland").ToString() == "0")
                {
                    notifyIcon1.Text = "金融安防设备监控平台服务器";
                }
            }

            // IPInitError is passed as the error callback and marshals onto the UI thread itself,
            // so it can be raised from any thread.
            if (!ZenteRia.IPCamera.IPCameraManagement.Instance.init(this.IPInitError))
                MessageBox.Show("IP对讲服务初始化失败");

            if (AppConfig.Instance.uploadDahuaAccess)
            {
                if (AppConfig.Instance.otherPlatformType == 0)//对接大华平台
                {
                    if (!DahuaAccessManagementDahua.Instance.init())
                        MessageBox.Show("对接大华平台，启动失败,端口被占用");
                }
                else
                {
                    if (!DahuaAccessManagementDahua.Instance.init())
                        MessageBox.Show("对接第三方平台，启动失败,端口被占用");
                }
            }

            HYManagement.Instance.init();

            // On a fatal database or device failure, both the database helper and the device
            // service call fatalError, which restarts the application.
            NormeTec.DataBaseRequestHandleCenter.Instance.helper.restartAction = this.fatalError;
            // deviceManagement is null when the database failed to open.
            if (deviceManagement != null)
                deviceManagement.restartAction = this.fatalError;
        }

        private void Application_ApplicationExit(object sender, EventArgs e)
        {
            writeError("系统关闭");
        }

        /// <summary>
        /// Appends a timestamped line straight to error.log without going through Logger. This is
        /// why fatalError can still record lines after the file logger is closed.
        /// </summary>
        private void writeError(string error)
        {

            File.AppendAllText(Path.Combine(ApplicationFilePath.logFilePath, "error.log"),
                               string.Format("{0}  {1} {2}", DateTime.Now, error, Environment.NewLine));

        }

        /// <summary>
        /// Shutdown for an automatic restart. Clearing RunApplication first makes the timer
        /// callback do nothing while services are torn down. The finally block restarts the process
        /// even if cleanup throws, and any cleanup error is written to error.log.
        /// </summary>
        public void fatalError()
        {
            //致命错误,调用重启程序
            Logger.Error("致命错误,导致服务器重启！");
            try
            {
                try
                {
                    ApplicationInfo.RunApplication = false;

                    Thread.Sleep(1000);

                    clean();

                    SysaniaCommon.Log.FileLogger.Instance.close();

                    Program.Run.Close();
                }
                catch (Exception e)
                {
                    writeError("自动重启异常！" + e.Message);
                }
            }
            finally
            {

                Thread.Sleep(2000);
                writeError("系统自动重启");
                Application.Restart();
            }
        }

        /// <summary>
        /// Runs through Invoke because the IP camera service may report errors from a worker
        /// thread. Disabling toolStripMenuItem1 hides the intercom settings, since that service did
        /// not start.
        /// </summary>
        private void IPInitError(string errorMsg)
        {
            this.Invoke(new Action(() =>
                {
                    MessageBox.Show(errorMsg, "错误", MessageBoxButtons.OK, MessageBoxIcon.Error);

                    toolStripMenuItem1.Enabled = false;
                }));
        }

        delegate void refreshItemDele(bool value);

        /// <summary>
        /// Returns false, after showing a message, in three cases: the server was never registered,
        /// DeText returns a negative value for the stored code and authorization, or that decoded
        /// value is reported expired by IsExpired. Only a non-negative, unexpired value passes.
        /// </summary>
        public bool checkRegister()
        {
            GenerateRegisterCode rc = new GenerateRegisterCode();

            if (!ServerInfo.Instance.hasBeenRegisted)
            {
                MessageBox.Show("服务器未注册");
                return false;
            }
            int value = rc.DeText(ServerInfo.Instance.registerCode, ServerInfo.Instance.authorization);
            if (value < 0)
            {
                MessageBox.Show("授权码错误");
                return false;
            }

            if (ServerInfo.Instance.IsExpired(value))
            {
                MessageBox.Show("授权码已过期");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Can be called from the timer thread through doServerBusy, so it re-enters itself on the
        /// UI thread when InvokeRequired. The server settings, log and repair items are not touched
        /// here, so they stay usable while busy.
        /// </summary>
        private void refreshItem(bool value)
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new refreshItemDele(refreshItem), new object[] { value });
            }
            else
            {
                自定义扩展输入事件ToolStripMenuItem.Enabled = value;
                从文件导入数据ToolStripMenuItem.Enabled = value;
                服务器迁移ToolStripMenuItem.Enabled = value;
                更改授权码ToolStripMenuItem.Enabled = value;
                特殊操作ToolStripMenuItem.Enabled = value;
                数据导出到文件ToolStripMenuItem.Enabled = value;
                退出系统ToolStripMenuItem.Enabled = value;
                toolStripMenuItem1.Enabled = value;
            }
        }

        /// <summary>
        /// The order matters. Both managers are built before the result checks, so clean and
        /// Main_Load's restartAction wiring have objects even when a later step fails. Each failure
        /// returns early, leaving loading true.
        /// </summary>
        private void startLoad()
        {
            dbManagement.mainversion = Assembly.GetExecutingAssembly().GetName().Version.ToString();
            if (dbManagement.loadNormeTec())
            {
                bool result = loadServerInfo();

                deviceManagement = new DeviceManagement(ServerInfo.Instance.UdpPort);

                clientManagement = new ClientManagement(ServerInfo.Instance.TcpPort);

                ZenteRia.Model.Event.SysaniaEvent.loadEventDefineInfoDic();
                if (!result)
                {
                    MessageBox.Show("初始化系统信息出错");
                    return;
                }

                if (!checkRegister())
                {
                    // The services are not started when registration fails. After the user
                    // registers, the authorization menu handler calls startLoad again.
                    needShowRegisterItem = true;
                    return;
                }


                if (!deviceManagement.loadDeviceServices())
                {
                    MessageBox.Show("初始化UDP服务出错");
                    return;
                }

                if (!clientManagement.loadClientServices())
                {
                    MessageBox.Show("初始化客户端TCP服务出错");
                    return;
                }

                // Requests received from TCP clients go to the device service, and device messages
                // are pushed back out to clients. The wiring is done only after both services
                // load.
                clientManagement.handleRequestAction = deviceManagement.handleRequest;
                deviceManagement.handleMessage = clientManagement.postMessage;

                // Fires every 2000 ms on a thread pool thread, starting immediately. PostMessage
                // runs off the UI thread.
                timer = new System.Threading.Timer(PostMessage, null, 0, 2000);

                Logger.Info("系统启动成功");

                // Pushes the assembly description text, when it is not blank, to the server record
                // as the code version.
                string version = getCustomAttributes("AssemblyDescriptionAttribute");

                if (!string.IsNullOrWhiteSpace(version))
                {
                    ServerInfo.Instance.updateServerCodeVersion(version);
                }
            }
            else
            {
                MessageBox.Show("初始化数据库出错");
                return;
            }
            loading = false;
            needShowRegisterItem = false;
        }

        private bool loadServerInfo()
        {
            bool result = ServerInfo.Instance.loadServerInfo();

            ZenteRia.Model.Event.ReportInfoFactory.Instance.loadEventList();

            return result;
        }

        /// <summary>
        /// Does nothing while RunApplication is false, which is the case during busy, restart and
        /// fatal shutdown. Each tick forwards at most one queued device message.
        /// </summary>
        private void PostMessage(object sender)
        {
            if (ApplicationInfo.RunApplication)
            {
                if (deviceManagement.haveUnSendRegionTree)
                {
                    deviceManagement.sendRegionTree();
                }

                if (deviceManagement.haveMessage)
                {
                    OutPutMessageBase message = deviceManagement.getMessage();
                    if (message != null)
                        clientManagement.postMessage(message);
                }
                // The backup runs at most once per 1 AM hour. For example, after a backup at
                // 01:00:02, the tick at 01:00:04 sees only two seconds elapsed and skips. The next
                // day at 01:00 about 24 hours have passed, so it runs.
                if (DateTime.Now.Hour == 1)
                {
                    if (new TimeSpan(DateTime.Now.Ticks - lastBackTime.Ticks).TotalHours > 1)
                    {
                        lastBackTime = DateTime.Now;
                        systemAutoBackUP();
                    }
                }
            }
        }

        /// <summary>
        /// This item is never disabled by refreshItem, so the handler checks loading itself. Saved
        /// changes take effect only through a busy state followed by a process restart.
        /// </summary>
        private void 服务器设置ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (!loading)
            {
                ChangeSettings a = new ChangeSettings();

                a.ShowDialog();

                if (a.bChanged)
                {
                    doServerBusy(false);

                    restart();
                }
            }
        }

        private void 退出系统ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            notifyIcon1.ShowBalloonTip(5, "关闭程序", "正在关闭程序", ToolTipIcon.Info);
            Logger.Info("手动关闭程序");
            // While loading, the services were never started, so the program only exits. Otherwise
            // it flushes pending database inserts through doServerBusy and stops the services
            // first.
            if (!loading)
            {
                doServerBusy(false);
                clean();
                Program.Run.Close();
            }
            Application.Exit();
        }

        public void clean()
        {
            if (deviceManagement != null)
                deviceManagement.clean();

            if (clientManagement != null)
                clientManagement.clean();
        }

        /// <summary>
        /// Stops both services, closes Program.Run and waits two seconds before Application.Restart
        /// launches a new instance.
        /// </summary>
        public void restart()
        {
            clean();
            Program.Run.Close();
            Thread.Sleep(2000);
            Application.Restart();
        }

        /// <summary>
        /// Halts timer work and disables menus. It can optionally tell clients the server is busy,
        /// then waits two seconds before flushing pending database inserts, so writes queued just
        /// before the stop are included.
        /// </summary>
        public void doServerBusy(bool postInfo = false)
        {
            ApplicationInfo.RunApplication = false;
            refreshItem(false);

            if (postInfo)
            {
                OutputServerBusyMessage message = new OutputServerBusyMessage();
                message.fillData(true);
                clientManagement.postMessage(message);
            }

            Thread.Sleep(2000);

            DataBaseRequestHandleCenter.Instance.doInsertDataBase();
        }

        /// <summary>
        /// Reverse of doServerBusy: it notifies clients if asked, refreshes device offline state,
        /// then waits one second before the timer work and menus resume.
        /// </summary>
        public void doServerFree(bool postInfo = false)
        {
            if (postInfo)
            {
                OutputServerBusyMessage message = new OutputServerBusyMessage();
                message.fillData(false);
                clientManagement.postMessage(message);
            }

            deviceManagement.refreshOffLine();

            Thread.Sleep(1000);
            ApplicationInfo.RunApplication = true;

            refreshItem(true);
        }

        private void 测试清理ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            systemAutoBackUP();
        }

        /// <summary>
        /// Hiding and re-showing the tray icon after one second removes a balloon tip still on
        /// screen.
        /// </summary>
        private void closeBalloonTip()
        {
            Thread.Sleep(1000);
            notifyIcon1.Visible = false;
            notifyIcon1.Visible = true;
        }

        private void systemAutoBackUP()
        {
            notifyIcon1.ShowBalloonTip(1, "数据备份", "正在进行数据备份，请勿关闭程序", ToolTipIcon.Info);
            Logger.Info("系统开始自动备份！");
            // The event and exception table rotation below runs whether or not the backup
            // succeeded; the result only changes the balloon text.
            string message = dbManagement.BackupDataBase("") ? "数据备份成功" : "数据备份失败";


            ServerInfo.Instance.UpdateEventTableName();
            ServerInfo.Instance.createEventTable();

            ServerInfo.Instance.UpdateExecptionTableName();
            ServerInfo.Instance.createExcptionTable();


            notifyIcon1.ShowBalloonTip(1000, message, message, ToolTipIcon.Info);
            closeBalloonTip();
        }

        /// <summary>
        /// A successful restore replaces the data the running services loaded, so the process is
        /// restarted.
        /// </summary>
        private void 从文件导入数据ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            RestoreDatabase form = new RestoreDatabase(this);
            form.ShowDialog();

            if (form.Success)
            {
                restart();
            }
        }

        private void 数据导出到文件ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            BackupDatabase form = new BackupDatabase(this);
            form.ShowDialog();
        }

        private void 服务器迁移ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            RedirectServer form = new RedirectServer();
            form.ShowDialog();

            // Builds one redirect request for every device id the dialog selected and sends it
            // through the device service.
            if (form.haveChanged)
            {
                RedirectServerRequestFactory request = new RedirectServerRequestFactory(form.ipAddr, form.port);

                request.requestIDList.AddRange(form.diList);

                deviceManagement.handleRequest(request);
            }
        }

        private void 生成权限文件ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ExporePriDataV2 form = new ExporePriDataV2(this);
            form.ShowDialog();
        }

        private void 导入权限文件ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ImportPriDataV2 form = new ImportPriDataV2(this);
            form.ShowDialog();
            if (form.needRestart)
            {
                doServerBusy(false);
                restart();
            }
        }

        private void 更改授权码ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            RegisterForm form = new RegisterForm();
            form.ShowDialog();
            // Startup is re-run only when it previously stopped at the registration check. This
            // rebuilds both managers and, if every step now succeeds, enables the menus.
            if (form.bSuccess && needShowRegisterItem)
            {
                startLoad();
                if (!loading)
                    refreshItem(true);
            }
        }

        private void 自定义扩展输入事件ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            EditExpandEvent form = new EditExpandEvent();
            form.ShowDialog();
        }

        private void 事件管理ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            EventCarmeraManagement form = new EventCarmeraManagement();
            form.ShowDialog();

            if (form.bchange)
            {
                doServerBusy(false);

                restart();
            }
        }

        /// <summary>
        /// Opens the log folder in the shell. A failure to open it is ignored.
        /// </summary>
        private void 查看日志ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                Process.Start(ApplicationFilePath.logFilePath);
            }
            catch
            {

            }
        }

        /// <summary>
        /// Each line must be name^x^y with positive numbers, for example "Area^116.4^39.9". A
        /// matching name in bm updates that row's coordinates and zoom. A new name is inserted with
        /// the next free ai. Lines with another field count, a blank name, or unparsable or
        /// non-positive coordinates are skipped.
        /// </summary>
        private void 导入区域经纬度ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (openFileDialog1.ShowDialog() == DialogResult.OK)
            {
                if (!string.IsNullOrWhiteSpace(openFileDialog1.FileName))
                {
                    FileInfo fi = new FileInfo(openFileDialog1.FileName);
                    if (fi.Exists)
                    {
                        string[] lines = File.ReadAllLines(openFileDialog1.FileName);

                        if (lines != null && lines.Length > 0)
                        {
                            // New ids start at MAX(AI)+1. They start at 1 when the table is empty
                            // or the maximum cannot be parsed.
                            int aiValue = 1;
                            DataTable dt3 = NormeTec.DataBaseRequestHandleCenter.Instance.localRequestDataTable(string.Format("select MAX(AI) from bm  "), null);
                            int maxAi;
                            if (dt3 != null && dt3.Rows.Count > 0 && int.TryParse(dt3.Rows[0][0].ToString(), out maxAi))
                            {
                                aiValue = maxAi;
                                aiValue++;
                            }

                            foreach (string line in lines)
                            {
                                string[] strArray = line.Split('^');

                                if (strArray != null && strArray.Length == 3)
                                {
                                    string name = strArray[0];

                                    double x;
                                    double.TryParse(strArray[1], out x);

                                    double y;
                                    double.TryParse(strArray[2], out y);
                                    if (!string.IsNullOrWhiteSpace(name) && x > 0 && y > 0)
                                    {
                                        // Doubles single quotes so the name can sit inside the
                                        // quoted SQL literals below.
                                        string safeName = name.Replace("'", "''");

                                        DataTable dt = NormeTec.DataBaseRequestHandleCenter.Instance.localRequestDataTable(string.Format("select * from bm where ar='{0}'", safeName), null);
                                        if (dt != null && dt.Rows.Count > 0)
                                        {
                                            // When several rows share the name, only the first
                                            // row's ai is updated.
                                            NormeTec.DataBaseRequestHandleCenter.Instance.localRequestOk(string.Format("update bm set zx={0},zy={1},zzoom=16 where ai={2} ", x, y, dt.Rows[0]["ai"].ToString()));
                                        }
                                        else
                                        {
                                            if (NormeTec.DataBaseRequestHandleCenter.Instance.localRequestOk(string.Format("insert into bm(ai,ar,ag,zx,zy,zzoom,kx,ky) values({0},'{1}',0,{2},{3},16,0,0) ", aiValue, safeName, x, y)))
                                            {
                                                // Advances only on a successful insert, so a failed
                                                // insert does not leave a gap in ids.
                                                aiValue++;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            MessageBox.Show("没有内容");
                        }
                    }
                }
            }
        }

        private void 基本设置ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            IPBasicSetting form = new IPBasicSetting();
            form.ShowDialog();
        }

        private void 终端设置ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            TransManagement form = new TransManagement();
            form.ShowDialog();
        }

        private void 人员设置ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            IPClient form = new IPClient();
            form.ShowDialog();
        }

        private void toolStripMenuItem2_Click(object sender, EventArgs e)
        {
            EventManagement form = new EventManagement();
            form.ShowDialog();

            if (form.bchange)
            {
                doServerBusy(false);

                restart();
            }
        }

        /// <summary>
        /// Creates and drops a scratch table, then restarts the server after a busy flush.
        /// </summary>
        private void toolStripMenuItem3_Click(object sender, EventArgs e)
        {
            if (MessageBox.Show(this, "尝试修复数据库,不影响原来的数据，是否继续？", "尝试修复数据库", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
            {
                DataBaseRequestHandleCenter.Instance.localRequestOk("CREATE TABLE test(id BYTE  );");
                DataBaseRequestHandleCenter.Instance.localRequestOk("DROP TABLE TEST;");

                MessageBox.Show(this, "修复完成!点击确定后，程序自动重启！", "修复完成", MessageBoxButtons.OK, MessageBoxIcon.Information);
                doServerBusy(false);

                restart();
            }
        }

        private void 输入厂商代码ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // A code of 0 means none is stored yet, so the input dialog is shown; otherwise the
            // update dialog is used. In both cases a returned id of 0 saves nothing.
            if (ServerInfo.Instance.code == 0)
            {
                InputCode form = new InputCode();
                form.ShowDialog();

                if (form.id != 0)
                {
                    if (!ServerInfo.Instance.updaeCode(form.id))
                    {
                        MessageBox.Show("保存失败");
                    }
                }
            }
            else
            {
                UpdateCode form = new UpdateCode();

                form.ShowDialog();

                if (form.id != 0)
                {
                    if (!ServerInfo.Instance.updaeCode(form.id))
                    {
                        MessageBox.Show("保存失败");
                    }

                }
            }
        }

        private void 事件上报映射ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            NewAccessDevMapping form = new NewAccessDevMapping();
            form.ShowDialog();
        }

        /// <summary>
        /// Finds the first assembly attribute whose type name contains the given text, ignoring
        /// case. It returns the description only when that attribute is an
        /// AssemblyDescriptionAttribute, and an empty string otherwise or when nothing matches.
        /// </summary>
        public string getCustomAttributes(string AssemblyDescriptionAttribute)
        {
            foreach (object obj in Assembly.GetExecutingAssembly().GetCustomAttributes(true))
            {
                if (obj.ToString().ToLower().Contains(AssemblyDescriptionAttribute.ToLower()))
                {
                    if (obj is AssemblyDescriptionAttribute)
                    {
                        return ((AssemblyDescriptionAttribute)obj).Description;
                    }
                    else
                    {
                        return string.Empty;
                    }
                }
            }
            return string.Empty;
        }
    }
}
