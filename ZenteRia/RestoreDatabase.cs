/*
 * Lets the user pick a backup file and restores it on a worker thread, logging each stage to a
 * read-only box. Before restoring, it calls Main.doServerBusy to stop serving controllers and
 * clients. On failure it calls doServerFree so service resumes. On success it leaves the server
 * busy and only sets Success for the caller. isDoing blocks a second start and cancels closing
 * while the thread runs; Success also blocks a new start once a restore has worked.
 */
using System;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using NormeTec;

namespace ZenteRia
{
    /// <summary>
    /// 还原数据库: restores a backup file (*.abk) over the database while the server is busy;
    /// after a success Main restarts the program.
    /// </summary>
    public class RestoreDatabase : SimpleDialog
    {
        public bool Success = false;
        private Main handle;
        private TextBox fileName;
        private RichTextBox progress;
        private bool isDoing = false;

        public RestoreDatabase(Main maidHandler) : base("还原数据库")
        {
            handle = maidHandler;
            fileName = addRow("备份文件", new TextBox { Width = 240 });
            Button browse = addRow("", new Button { Text = "浏览", AutoSize = true });
            progress = addRow("进度：", new RichTextBox { Width = 240, Height = 96, ReadOnly = true });
            browse.Click += (s, e) =>
            {
                OpenFileDialog dialog = new OpenFileDialog { Filter = "数据文件(*.abk)|*.abk" };
                if (dialog.ShowDialog() == DialogResult.OK)
                    fileName.Text = dialog.FileName;
            };
            addButtons("开始还原", btOk_Click);
            FormClosing += (s, e) =>
            {
                if (isDoing)
                {
                    MessageBox.Show("还原中,请稍等...");
                    e.Cancel = true;
                }
            };
        }

        private void addString(string message)
        {
            // addString is called from the worker thread; Invoke runs the append on the UI thread
            // that owns the RichTextBox.
            if (InvokeRequired)
            {
                Invoke(new Action<string>(addString), message);
                return;
            }
            progress.AppendText(message + Environment.NewLine);
        }

        private void btOk_Click(object sender, EventArgs e)
        {
            if (isDoing || Success)
                return;
            if (!File.Exists(fileName.Text))
            {
                MessageBox.Show(this, "请选择备份文件");
                return;
            }
            if (MessageBox.Show(this, "还原将覆盖现有数据，完成后程序自动重启，是否继续？", "确认", MessageBoxButtons.YesNo) == DialogResult.No)
                return;

            // The path is read here on the UI thread, so the worker never touches the TextBox.
            string file = fileName.Text;
            isDoing = true;
            new Thread(() =>
            {
                addString("正在停止对控制器及客户端的服务请求...");
                handle.doServerBusy(true);
                addString("正在还原数据库...");
                Success = DbManagement.Instance.ReStoreDatabase(file);
                if (Success)
                {
                    addString("数据库还原成功，关闭后程序自动重启");
                }
                else
                {
                    addString("数据库还原失败");
                    addString("正在恢复对控制器及客户端的服务请求...");
                    handle.doServerFree(true);
                }
                // Cleared after either outcome so the FormClosing handler lets the dialog close
                // again.
                isDoing = false;
            }).Start();
        }
    }
}
