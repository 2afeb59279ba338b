namespace ZenteRia
{
    partial class Main
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Main));
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.infoLabel = new System.Windows.Forms.Label();
            this.notifyIcon1 = new System.Windows.Forms.NotifyIcon(this.components);
            this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.服务器设置ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.更改授权码ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.基本设置ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.终端设置ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.人员设置ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.服务器迁移ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.特殊操作ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.联网控制器权限操作ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.生成权限文件ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.导入权限文件ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.自定义扩展输入事件ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.事件管理ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem2 = new System.Windows.Forms.ToolStripMenuItem();
            this.导入区域经纬度ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.输入厂商代码ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.数据导出到文件ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.从文件导入数据ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.查看日志ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem3 = new System.Windows.Forms.ToolStripMenuItem();
            this.测试清理ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.事件上报映射ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.退出系统ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.contextMenuStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // pictureBox1
            // 
            this.pictureBox1.Dock = System.Windows.Forms.DockStyle.Top;
            this.pictureBox1.Location = new System.Drawing.Point(0, 0);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(238, 37);
            this.pictureBox1.TabIndex = 0;
            this.pictureBox1.TabStop = false;
            // 
            // infoLabel
            // 
            this.infoLabel.AutoSize = true;
            this.infoLabel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.infoLabel.Location = new System.Drawing.Point(0, 37);
            this.infoLabel.Name = "infoLabel";
            this.infoLabel.Size = new System.Drawing.Size(0, 12);
            this.infoLabel.TabIndex = 1;
            // 
            // notifyIcon1
            // 
            this.notifyIcon1.ContextMenuStrip = this.contextMenuStrip1;
            this.notifyIcon1.Icon = ((System.Drawing.Icon)(resources.GetObject("notifyIcon1.Icon")));
            this.notifyIcon1.Text = "AZC金融安防设备监控平台服务器";
            this.notifyIcon1.Visible = true;
            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.服务器设置ToolStripMenuItem,
            this.更改授权码ToolStripMenuItem,
            this.toolStripSeparator1,
            this.toolStripMenuItem1,
            this.服务器迁移ToolStripMenuItem,
            this.特殊操作ToolStripMenuItem,
            this.toolStripSeparator2,
            this.数据导出到文件ToolStripMenuItem,
            this.从文件导入数据ToolStripMenuItem,
            this.查看日志ToolStripMenuItem,
            this.toolStripMenuItem3,
            this.测试清理ToolStripMenuItem,
            this.事件上报映射ToolStripMenuItem,
            this.退出系统ToolStripMenuItem});
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            this.contextMenuStrip1.Size = new System.Drawing.Size(149, 280);
            // 
            // 服务器设置ToolStripMenuItem
            // 
            this.服务器设置ToolStripMenuItem.Name = "服务器设置ToolStripMenuItem";
            this.服务器设置ToolStripMenuItem.Size = new System.Drawing.Size(148, 22);
            this.服务器设置ToolStripMenuItem.Text = "服务器设置";
            this.服务器设置ToolStripMenuItem.Click += new System.EventHandler(this.服务器设置ToolStripMenuItem_Click);
            // 
            // 更改授权码ToolStripMenuItem
            // 
            this.更改授权码ToolStripMenuItem.Enabled = false;
            this.更改授权码ToolStripMenuItem.Name = "更改授权码ToolStripMenuItem";
            this.更改授权码ToolStripMenuItem.Size = new System.Drawing.Size(148, 22);
            this.更改授权码ToolStripMenuItem.Text = "更改授权码";
            this.更改授权码ToolStripMenuItem.Click += new System.EventHandler(this.更改授权码ToolStripMenuItem_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(145, 6);
            // 
            // toolStripMenuItem1
            // 
            this.toolStripMenuItem1.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.基本设置ToolStripMenuItem,
            this.终端设置ToolStripMenuItem,
            this.人员设置ToolStripMenuItem});
            this.toolStripMenuItem1.Enabled = false;
            this.toolStripMenuItem1.Name = "toolStripMenuItem1";
            this.toolStripMenuItem1.Size = new System.Drawing.Size(148, 22);
            this.toolStripMenuItem1.Text = "对讲设置";
            // 
            // 基本设置ToolStripMenuItem
            // 
            this.基本设置ToolStripMenuItem.Name = "基本设置ToolStripMenuItem";
            this.基本设置ToolStripMenuItem.Size = new System.Drawing.Size(124, 22);
            this.基本设置ToolStripMenuItem.Text = "基本设置";
            this.基本设置ToolStripMenuItem.Click += new System.EventHandler(this.基本设置ToolStripMenuItem_Click);
            // 
            // 终端设置ToolStripMenuItem
            // 
            this.终端设置ToolStripMenuItem.Name = "终端设置ToolStripMenuItem";
            this.终端设置ToolStripMenuItem.Size = new System.Drawing.Size(124, 22);
            this.终端设置ToolStripMenuItem.Text = "终端设置";
            this.终端设置ToolStripMenuItem.Click += new System.EventHandler(this.终端设置ToolStripMenuItem_Click);
            // 
            // 人员设置ToolStripMenuItem
            // 
            this.人员设置ToolStripMenuItem.Name = "人员设置ToolStripMenuItem";
            this.人员设置ToolStripMenuItem.Size = new System.Drawing.Size(124, 22);
            this.人员设置ToolStripMenuItem.Text = "接入设置";
            this.人员设置ToolStripMenuItem.Click += new System.EventHandler(this.人员设置ToolStripMenuItem_Click);
            // 
            // 服务器迁移ToolStripMenuItem
            // 
            this.服务器迁移ToolStripMenuItem.Enabled = false;
            this.服务器迁移ToolStripMenuItem.Name = "服务器迁移ToolStripMenuItem";
            this.服务器迁移ToolStripMenuItem.Size = new System.Drawing.Size(148, 22);
            this.服务器迁移ToolStripMenuItem.Text = "服务器迁移";
            this.服务器迁移ToolStripMenuItem.Click += new System.EventHandler(this.服务器迁移ToolStripMenuItem_Click);
            // 
            // 特殊操作ToolStripMenuItem
            // 
            this.特殊操作ToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.联网控制器权限操作ToolStripMenuItem,
            this.自定义扩展输入事件ToolStripMenuItem,
            this.事件管理ToolStripMenuItem,
            this.toolStripMenuItem2,
            this.导入区域经纬度ToolStripMenuItem,
            this.输入厂商代码ToolStripMenuItem});
            this.特殊操作ToolStripMenuItem.Enabled = false;
            this.特殊操作ToolStripMenuItem.Name = "特殊操作ToolStripMenuItem";
            this.特殊操作ToolStripMenuItem.Size = new System.Drawing.Size(148, 22);
            this.特殊操作ToolStripMenuItem.Text = "特殊操作";
            // 
            // 联网控制器权限操作ToolStripMenuItem
            // 
            this.联网控制器权限操作ToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.生成权限文件ToolStripMenuItem,
            this.导入权限文件ToolStripMenuItem});
            this.联网控制器权限操作ToolStripMenuItem.Name = "联网控制器权限操作ToolStripMenuItem";
            this.联网控制器权限操作ToolStripMenuItem.Size = new System.Drawing.Size(184, 22);
            this.联网控制器权限操作ToolStripMenuItem.Text = "备份还原有效数据";
            // 
            // 生成权限文件ToolStripMenuItem
            // 
            this.生成权限文件ToolStripMenuItem.Name = "生成权限文件ToolStripMenuItem";
            this.生成权限文件ToolStripMenuItem.Size = new System.Drawing.Size(148, 22);
            this.生成权限文件ToolStripMenuItem.Text = "导出有效文件";
            this.生成权限文件ToolStripMenuItem.Click += new System.EventHandler(this.生成权限文件ToolStripMenuItem_Click);
            // 
            // 导入权限文件ToolStripMenuItem
            // 
            this.导入权限文件ToolStripMenuItem.Name = "导入权限文件ToolStripMenuItem";
            this.导入权限文件ToolStripMenuItem.Size = new System.Drawing.Size(148, 22);
            this.导入权限文件ToolStripMenuItem.Text = "导入有效文件";
            this.导入权限文件ToolStripMenuItem.Click += new System.EventHandler(this.导入权限文件ToolStripMenuItem_Click);
            // 
            // 自定义扩展输入事件ToolStripMenuItem
            // 
            this.自定义扩展输入事件ToolStripMenuItem.Name = "自定义扩展输入事件ToolStripMenuItem";
            this.自定义扩展输入事件ToolStripMenuItem.Size = new System.Drawing.Size(184, 22);
            this.自定义扩展输入事件ToolStripMenuItem.Text = "自定义扩展输入事件";
            this.自定义扩展输入事件ToolStripMenuItem.Click += new System.EventHandler(this.自定义扩展输入事件ToolStripMenuItem_Click);
            // 
            // 事件管理ToolStripMenuItem
            // 
            this.事件管理ToolStripMenuItem.Name = "事件管理ToolStripMenuItem";
            this.事件管理ToolStripMenuItem.Size = new System.Drawing.Size(184, 22);
            this.事件管理ToolStripMenuItem.Text = "事件联动监控管理";
            this.事件管理ToolStripMenuItem.Click += new System.EventHandler(this.事件管理ToolStripMenuItem_Click);
            // 
            // toolStripMenuItem2
            // 
            this.toolStripMenuItem2.Name = "toolStripMenuItem2";
            this.toolStripMenuItem2.Size = new System.Drawing.Size(184, 22);
            this.toolStripMenuItem2.Text = "事件管理";
            this.toolStripMenuItem2.Click += new System.EventHandler(this.toolStripMenuItem2_Click);
            // 
            // 导入区域经纬度ToolStripMenuItem
            // 
            this.导入区域经纬度ToolStripMenuItem.Name = "导入区域经纬度ToolStripMenuItem";
            this.导入区域经纬度ToolStripMenuItem.Size = new System.Drawing.Size(184, 22);
            this.导入区域经纬度ToolStripMenuItem.Text = "导入区域经纬度";
            this.导入区域经纬度ToolStripMenuItem.Click += new System.EventHandler(this.导入区域经纬度ToolStripMenuItem_Click);
            // 
            // 输入厂商代码ToolStripMenuItem
            // 
            this.输入厂商代码ToolStripMenuItem.Name = "输入厂商代码ToolStripMenuItem";
            this.输入厂商代码ToolStripMenuItem.Size = new System.Drawing.Size(184, 22);
            this.输入厂商代码ToolStripMenuItem.Text = "输入厂商代码";
            this.输入厂商代码ToolStripMenuItem.Click += new System.EventHandler(this.输入厂商代码ToolStripMenuItem_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(145, 6);
            // 
            // 数据导出到文件ToolStripMenuItem
            // 
            this.数据导出到文件ToolStripMenuItem.Enabled = false;
            this.数据导出到文件ToolStripMenuItem.Name = "数据导出到文件ToolStripMenuItem";
            this.数据导出到文件ToolStripMenuItem.Size = new System.Drawing.Size(148, 22);
            this.数据导出到文件ToolStripMenuItem.Text = "备份数据库";
            this.数据导出到文件ToolStripMenuItem.Click += new System.EventHandler(this.数据导出到文件ToolStripMenuItem_Click);
            // 
            // 从文件导入数据ToolStripMenuItem
            // 
            this.从文件导入数据ToolStripMenuItem.Enabled = false;
            this.从文件导入数据ToolStripMenuItem.Name = "从文件导入数据ToolStripMenuItem";
            this.从文件导入数据ToolStripMenuItem.Size = new System.Drawing.Size(148, 22);
            this.从文件导入数据ToolStripMenuItem.Text = "还原数据库";
            this.从文件导入数据ToolStripMenuItem.Click += new System.EventHandler(this.从文件导入数据ToolStripMenuItem_Click);
            // 
            // 查看日志ToolStripMenuItem
            // 
            this.查看日志ToolStripMenuItem.Name = "查看日志ToolStripMenuItem";
            this.查看日志ToolStripMenuItem.Size = new System.Drawing.Size(148, 22);
            this.查看日志ToolStripMenuItem.Text = "查看日志";
            this.查看日志ToolStripMenuItem.Click += new System.EventHandler(this.查看日志ToolStripMenuItem_Click);
            // 
            // toolStripMenuItem3
            // 
            this.toolStripMenuItem3.Name = "toolStripMenuItem3";
            this.toolStripMenuItem3.Size = new System.Drawing.Size(148, 22);
            this.toolStripMenuItem3.Text = "修复数据库";
            this.toolStripMenuItem3.Click += new System.EventHandler(this.toolStripMenuItem3_Click);
            // 
            // 测试清理ToolStripMenuItem
            // 
            this.测试清理ToolStripMenuItem.Name = "测试清理ToolStripMenuItem";
            this.测试清理ToolStripMenuItem.Size = new System.Drawing.Size(148, 22);
            this.测试清理ToolStripMenuItem.Text = "测试清理";
            this.测试清理ToolStripMenuItem.Visible = false;
            this.测试清理ToolStripMenuItem.Click += new System.EventHandler(this.测试清理ToolStripMenuItem_Click);
            // 
            // 事件上报映射ToolStripMenuItem
            // 
            this.事件上报映射ToolStripMenuItem.Name = "事件上报映射ToolStripMenuItem";
            this.事件上报映射ToolStripMenuItem.Size = new System.Drawing.Size(148, 22);
            this.事件上报映射ToolStripMenuItem.Text = "事件上报映射";
            this.事件上报映射ToolStripMenuItem.Click += new System.EventHandler(this.事件上报映射ToolStripMenuItem_Click);
            // 
            // 退出系统ToolStripMenuItem
            // 
            this.退出系统ToolStripMenuItem.Name = "退出系统ToolStripMenuItem";
            this.退出系统ToolStripMenuItem.Size = new System.Drawing.Size(148, 22);
            this.退出系统ToolStripMenuItem.Text = "退出系统";
            this.退出系统ToolStripMenuItem.Click += new System.EventHandler(this.退出系统ToolStripMenuItem_Click);
            // 
            // openFileDialog1
            // 
            this.openFileDialog1.Filter = "文本文件(*.txt)|*.txt";
            // 
            // Main
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.ClientSize = new System.Drawing.Size(238, 66);
            this.Controls.Add(this.infoLabel);
            this.Controls.Add(this.pictureBox1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "Main";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Form1";
            this.WindowState = System.Windows.Forms.FormWindowState.Minimized;
            this.Load += new System.EventHandler(this.Main_Load);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.contextMenuStrip1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.Label infoLabel;
        private System.Windows.Forms.NotifyIcon notifyIcon1;
        private System.Windows.Forms.ContextMenuStrip contextMenuStrip1;
        private System.Windows.Forms.ToolStripMenuItem 服务器设置ToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 服务器迁移ToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 生成权限文件ToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 导入权限文件ToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 数据导出到文件ToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 从文件导入数据ToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 退出系统ToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 测试清理ToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 更改授权码ToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripMenuItem 特殊操作ToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 联网控制器权限操作ToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 自定义扩展输入事件ToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 事件管理ToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 查看日志ToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 导入区域经纬度ToolStripMenuItem;
        private System.Windows.Forms.OpenFileDialog openFileDialog1;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem 基本设置ToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 终端设置ToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 人员设置ToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem2;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem3;
        private System.Windows.Forms.ToolStripMenuItem 输入厂商代码ToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 事件上报映射ToolStripMenuItem;
    }
}
