/*
 * A fixed-size dialog that edits server and application settings held in ServerInfo,
 * SysaniaServerInfo, AppConfig and ApplicationInfo. Load fills the controls from those stores, and
 * the Close button leaves them unchanged. OK writes every plain setting straight back. Only if a
 * UDP or TCP port or the auto-terminate flag differs does it ask for confirmation twice, then save
 * those, set bChanged and call updateServerPortAndAutoTerminate. The form closes after OK in every
 * case.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using ZenteRia.Model;
using System.Reflection;
using SysaniaCommon;
using ZenteRia.Config;
using MidaNo;

namespace ZenteRia
{
    public class ChangeSettings : Form
    {
        private Label label1;
        private NumericUpDown udpPort;
        private NumericUpDown tcpPort;
        private Label label2;
        private CheckBox startWithSystem;
        private Button btOk;
        private Button btClose;
        private CheckBox autoTerminate;
        private Label label3;
        private NumericUpDown maxOperation;
        private ToolTip toolTip1;
        private NumericUpDown xinChenPort;
        private Label label4;
        private NumericUpDown nmBackupDays;
        private Label label5;
        private CheckBox cbDebugModel;
        private CheckBox cbUploadDahuaAccess;
        private NumericUpDown nmDahuaAccessPort;
        private Label label6;
        private Label label7;
        private ComboBox cbOtherPlatform;
        /// <summary>
        /// Becomes true only when the port and auto-terminate values are actually applied in
        /// btOk_Click; it stays false if the user declines or nothing differs.
        /// </summary>
        public Boolean bChanged = false;
        private System.ComponentModel.IContainer components = null;
        public ChangeSettings()
        {
            InitializeComponent();
        }

        /// <summary>
        /// NumericUpDown.Value throws ArgumentOutOfRangeException for a stored value outside the
        /// control's range, e.g. a UdpPort of 80 against 1000–65535. SelectedIndex must be -1, 0 or
        /// 1 for the two combo items.
        /// </summary>
        private void ChangeSettings_Load(object sender, EventArgs e)
        {
            this.Text = this.Text + " V" + Assembly.GetExecutingAssembly().GetName().Version.ToString();
            udpPort.Value = ServerInfo.Instance.UdpPort;
            tcpPort.Value = ServerInfo.Instance.TcpPort;
            startWithSystem.Checked = ApplicationInfo.startWithWindows;
            autoTerminate.Checked = ServerInfo.Instance.importEventAutoTerminate;
            // maxOperation sets only a Minimum of 1, so the NumericUpDown default Maximum of 100
            // caps this value.
            maxOperation.Value = SysaniaServerInfo.MaxOperation ;
            cbDebugModel.Checked  = AppConfig.Instance.DebugModel;
            cbUploadDahuaAccess.Checked = AppConfig.Instance.uploadDahuaAccess; 
            cbOtherPlatform.SelectedIndex = AppConfig.Instance.otherPlatformType;
            nmBackupDays.Value = AppConfig.Instance.dbBackUpDays;
            xinChenPort.Value = SysaniaServerInfo.XinChenDeviceClientPort;
            toolTip1.SetToolTip(maxOperation, "控制器特殊操作(烧写语音、烧写固件、LED设置)等耗时操作，系统允许的最大同时进行的控制器数量");
            toolTip1.SetToolTip(label3, "控制器特殊操作(烧写语音、烧写固件、LED设置)等耗时操作，系统允许的最大同时进行的控制器数量");
            nmDahuaAccessPort.Value = AppConfig.Instance.dahuaPort; 
        }

        private void btClose_Click(object sender, EventArgs e)
        {
            Close();
        }
        private void btOk_Click(object sender, EventArgs e)
        {

            // dahua --> port
            AppConfig.Instance.dahuaPort = (int)this.nmDahuaAccessPort.Value;


            // 开机自启动 -->
            ApplicationInfo.startWithWindows = startWithSystem.Checked;
            // The settings from here down to the XinChen port are written before any prompt, so
            // they stay saved even if the user answers No below.
            SysaniaServerInfo.MaxOperation = (int)maxOperation.Value;
            // The chained assignment gives the checkbox state to both the config flag and the
            // logger.
            Logger.DebugMode = AppConfig.Instance.DebugModel =cbDebugModel.Checked;
            AppConfig.Instance.uploadDahuaAccess =  cbUploadDahuaAccess.Checked ;
            AppConfig.Instance.otherPlatformType = cbOtherPlatform.SelectedIndex;

            AppConfig.Instance.dbBackUpDays = (int)nmBackupDays.Value ;

            SysaniaServerInfo.XinChenDeviceClientPort = (int)xinChenPort.Value;
            // 端口 or 重要事件自动确认 -->
            if (udpPort.Value != ServerInfo.Instance.UdpPort || tcpPort.Value != ServerInfo.Instance.TcpPort
                || autoTerminate.Checked != ServerInfo.Instance.importEventAutoTerminate)
            {
                if (MessageBox.Show(this, "因为更改的设置需要重启程序，是否确认更改", "确认", MessageBoxButtons.YesNo)
                    == DialogResult.Yes)
                {
                    if (MessageBox.Show(this, "如果客户端开启，请先关闭客户端,然后点击OK", "确认", MessageBoxButtons.OK) == DialogResult.OK)
                    {
                        ServerInfo.Instance.UdpPort = (int)udpPort.Value;
                        ServerInfo.Instance.TcpPort = (int)tcpPort.Value;
                        ServerInfo.Instance.importEventAutoTerminate = autoTerminate.Checked;
                        bChanged = true;
                        ServerInfo.Instance.updateServerPortAndAutoTerminate();
                    }
                }
            }

            // Closes whether or not the restart-related changes were applied.
            Close();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The ranges set here (ports 1000–65535, backup days 30–365, combo items in index order)
        /// bound what Load can assign and what OK can save.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ChangeSettings));
            this.label1 = new Label();
            this.udpPort = new NumericUpDown();
            this.tcpPort = new NumericUpDown();
            this.label2 = new Label();
            this.startWithSystem = new CheckBox();
            this.btOk = new Button();
            this.btClose = new Button();
            this.autoTerminate = new CheckBox();
            this.label3 = new Label();
            this.maxOperation = new NumericUpDown();
            this.toolTip1 = new ToolTip(this.components);
            this.xinChenPort = new NumericUpDown();
            this.label4 = new Label();
            this.nmBackupDays = new NumericUpDown();
            this.label5 = new Label();
            this.cbDebugModel = new CheckBox();
            this.cbUploadDahuaAccess = new CheckBox();
            this.nmDahuaAccessPort = new NumericUpDown();
            this.label6 = new Label();
            this.label7 = new Label();
            this.cbOtherPlatform = new ComboBox();
            ((System.ComponentModel.ISupportInitialize)(this.udpPort)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.tcpPort)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.maxOperation)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.xinChenPort)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nmBackupDays)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nmDahuaAccessPort)).BeginInit();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new Point(12, 20);
            this.label1.Name = "label1";
            this.label1.Size = new Size(113, 12);
            this.label1.TabIndex = 0;
            this.label1.Text = "与控制器通讯端口：";
            // 
            // udpPort
            // 
            this.udpPort.Location = new Point(133, 18);
            this.udpPort.Maximum = new decimal(new int[] { 65535, 0, 0, 0 });
            this.udpPort.Minimum = new decimal(new int[] { 1000, 0, 0, 0 });
            this.udpPort.Name = "udpPort";
            this.udpPort.Size = new Size(120, 21);
            this.udpPort.TabIndex = 1;
            this.udpPort.Value = new decimal(new int[] { 1000, 0, 0, 0 });
            // 
            // tcpPort
            // 
            this.tcpPort.Location = new Point(133, 54);
            this.tcpPort.Maximum = new decimal(new int[] { 65535, 0, 0, 0 });
            this.tcpPort.Minimum = new decimal(new int[] { 1000, 0, 0, 0 });
            this.tcpPort.Name = "tcpPort";
            this.tcpPort.Size = new Size(120, 21);
            this.tcpPort.TabIndex = 3;
            this.tcpPort.Value = new decimal(new int[] { 1000, 0, 0, 0 });
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new Point(12, 56);
            this.label2.Name = "label2";
            this.label2.Size = new Size(113, 12);
            this.label2.TabIndex = 2;
            this.label2.Text = "与客户端通讯端口：";
            // 
            // startWithSystem
            // 
            this.startWithSystem.AutoSize = true;
            this.startWithSystem.Location = new Point(164, 282);
            this.startWithSystem.Name = "startWithSystem";
            this.startWithSystem.Size = new Size(96, 16);
            this.startWithSystem.TabIndex = 4;
            this.startWithSystem.Text = "开机自动启动";
            this.startWithSystem.UseVisualStyleBackColor = true;
            // 
            // btOk
            // 
            this.btOk.Location = new Point(38, 322);
            this.btOk.Name = "btOk";
            this.btOk.Size = new Size(75, 21);
            this.btOk.TabIndex = 5;
            this.btOk.Text = "确定";
            this.btOk.UseVisualStyleBackColor = true;
            this.btOk.Click += new EventHandler(this.btOk_Click);
            // 
            // btClose
            // 
            this.btClose.Location = new Point(187, 322);
            this.btClose.Name = "btClose";
            this.btClose.Size = new Size(75, 21);
            this.btClose.TabIndex = 6;
            this.btClose.Text = "关闭";
            this.btClose.UseVisualStyleBackColor = true;
            this.btClose.Click += new EventHandler(this.btClose_Click);
            // 
            // autoTerminate
            // 
            this.autoTerminate.AutoSize = true;
            this.autoTerminate.Location = new Point(14, 282);
            this.autoTerminate.Name = "autoTerminate";
            this.autoTerminate.Size = new Size(120, 16);
            this.autoTerminate.TabIndex = 7;
            this.autoTerminate.Text = "重要事件自动确认";
            this.autoTerminate.UseVisualStyleBackColor = true;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new Point(12, 128);
            this.label3.Name = "label3";
            this.label3.Size = new Size(101, 12);
            this.label3.TabIndex = 8;
            this.label3.Text = "特殊操作最大值：";
            // 
            // maxOperation
            // 
            this.maxOperation.Location = new Point(133, 126);
            this.maxOperation.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            this.maxOperation.Name = "maxOperation";
            this.maxOperation.Size = new Size(120, 21);
            this.maxOperation.TabIndex = 9;
            this.maxOperation.Value = new decimal(new int[] { 100, 0, 0, 0 });
            // 
            // xinChenPort
            // 
            this.xinChenPort.Location = new Point(133, 90);
            this.xinChenPort.Maximum = new decimal(new int[] { 65535, 0, 0, 0 });
            this.xinChenPort.Minimum = new decimal(new int[] { 1000, 0, 0, 0 });
            this.xinChenPort.Name = "xinChenPort";
            this.xinChenPort.Size = new Size(120, 21);
            this.xinChenPort.TabIndex = 11;
            this.xinChenPort.Value = new decimal(new int[] { 1000, 0, 0, 0 });
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new Point(12, 92);
            this.label4.Name = "label4";
            this.label4.Size = new Size(101, 12);
            this.label4.TabIndex = 10;
            this.label4.Text = "其它控制器端口：";
            // 
            // nmBackupDays
            // 
            this.nmBackupDays.Location = new Point(133, 162);
            this.nmBackupDays.Maximum = new decimal(new int[] { 365, 0, 0, 0 });
            this.nmBackupDays.Minimum = new decimal(new int[] { 30, 0, 0, 0 });
            this.nmBackupDays.Name = "nmBackupDays";
            this.nmBackupDays.Size = new Size(120, 21);
            this.nmBackupDays.TabIndex = 13;
            this.nmBackupDays.Value = new decimal(new int[] { 100, 0, 0, 0 });
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new Point(12, 164);
            this.label5.Name = "label5";
            this.label5.Size = new Size(101, 12);
            this.label5.TabIndex = 12;
            this.label5.Text = "数据库备份天数：";
            // 
            // cbDebugModel
            // 
            this.cbDebugModel.AutoSize = true;
            this.cbDebugModel.Location = new Point(164, 250);
            this.cbDebugModel.Name = "cbDebugModel";
            this.cbDebugModel.Size = new Size(72, 16);
            this.cbDebugModel.TabIndex = 14;
            this.cbDebugModel.Text = "调试模式";
            this.cbDebugModel.UseVisualStyleBackColor = true;
            // 
            // cbUploadDahuaAccess
            // 
            this.cbUploadDahuaAccess.AutoSize = true;
            this.cbUploadDahuaAccess.Location = new Point(14, 250);
            this.cbUploadDahuaAccess.Name = "cbUploadDahuaAccess";
            this.cbUploadDahuaAccess.Size = new Size(144, 16);
            this.cbUploadDahuaAccess.TabIndex = 15;
            this.cbUploadDahuaAccess.Text = "信息上传至第三方平台";
            this.cbUploadDahuaAccess.UseVisualStyleBackColor = true;
            // 
            // nmDahuaAccessPort
            // 
            this.nmDahuaAccessPort.Location = new Point(133, 188);
            this.nmDahuaAccessPort.Maximum = new decimal(new int[] { 65535, 0, 0, 0 });
            this.nmDahuaAccessPort.Minimum = new decimal(new int[] { 1000, 0, 0, 0 });
            this.nmDahuaAccessPort.Name = "nmDahuaAccessPort";
            this.nmDahuaAccessPort.Size = new Size(120, 21);
            this.nmDahuaAccessPort.TabIndex = 17;
            this.nmDahuaAccessPort.Value = new decimal(new int[] { 1000, 0, 0, 0 });
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new Point(12, 190);
            this.label6.Name = "label6";
            this.label6.Size = new Size(101, 12);
            this.label6.TabIndex = 16;
            this.label6.Text = "第三方平台端口：";
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new Point(12, 218);
            this.label7.Name = "label7";
            this.label7.Size = new Size(77, 12);
            this.label7.TabIndex = 18;
            this.label7.Text = "第三方平台：";
            // 
            // cbOtherPlatform
            // 
            this.cbOtherPlatform.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cbOtherPlatform.FormattingEnabled = true;
            this.cbOtherPlatform.Items.AddRange(new object[] {
            "大华",
            "其它"});
            this.cbOtherPlatform.Location = new Point(132, 215);
            this.cbOtherPlatform.Name = "cbOtherPlatform";
            this.cbOtherPlatform.Size = new Size(121, 20);
            this.cbOtherPlatform.TabIndex = 19;
            // 
            // ChangeSettings
            // 
            this.AutoScaleDimensions = new SizeF(6F, 12F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(301, 349);
            this.Controls.Add(this.cbOtherPlatform);
            this.Controls.Add(this.label7);
            this.Controls.Add(this.nmDahuaAccessPort);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.cbUploadDahuaAccess);
            this.Controls.Add(this.cbDebugModel);
            this.Controls.Add(this.nmBackupDays);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.xinChenPort);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.maxOperation);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.autoTerminate);
            this.Controls.Add(this.btClose);
            this.Controls.Add(this.btOk);
            this.Controls.Add(this.startWithSystem);
            this.Controls.Add(this.tcpPort);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.udpPort);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.Icon = ((Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ChangeSettings";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "更改设置";
            this.Load += new EventHandler(this.ChangeSettings_Load);
            ((System.ComponentModel.ISupportInitialize)(this.udpPort)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.tcpPort)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.maxOperation)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.xinChenPort)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nmBackupDays)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nmDahuaAccessPort)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
