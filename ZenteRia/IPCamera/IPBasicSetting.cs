/*
 * Edits the intercom service's port and call timeout. Both values are read from IPIntercomSettings
 * when the form is built and written back only by the 确定 click, whose OK DialogResult then closes
 * the form; 取消 writes nothing.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ZenteRia.IPCamera
{
    /// <summary>
    /// 对讲服务基本设置：服务端口、呼叫超时；重新启动服务器后生效
    /// </summary>
    public class IPBasicSetting : Form
    {
        private NumericUpDown nmPort = new NumericUpDown { Minimum = 1000, Maximum = 65535, Location = new Point(130, 18), Width = 120 };
        private NumericUpDown nmCallTimeout = new NumericUpDown { Minimum = 5, Maximum = 300, Location = new Point(130, 52), Width = 120 };

        public IPBasicSetting()
        {
            Text = "基本设置";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(280, 130);
            Button btOk = new Button { Text = "确定", Location = new Point(94, 92), DialogResult = DialogResult.OK };
            Button btClose = new Button { Text = "取消", Location = new Point(178, 92), DialogResult = DialogResult.Cancel };
            Controls.AddRange(new Control[] {
                new Label { Text = "服务端口", Location = new Point(20, 21), AutoSize = true }, nmPort,
                new Label { Text = "呼叫超时(秒)", Location = new Point(20, 55), AutoSize = true }, nmCallTimeout, btOk, btClose });
            AcceptButton = btOk;
            CancelButton = btClose;
            // A stored value outside the ranges set above (port 1000–65535, timeout 5–300) makes
            // these assignments throw ArgumentOutOfRangeException, so the constructor fails.
            nmPort.Value = IPIntercomSettings.port;
            nmCallTimeout.Value = IPIntercomSettings.callTimeout;
            // Each assignment writes config.ini at once, one key per property.
            btOk.Click += (s, e) =>
            {
                IPIntercomSettings.port = (int)nmPort.Value;
                IPIntercomSettings.callTimeout = (int)nmCallTimeout.Value;
            };
        }
    }
}
