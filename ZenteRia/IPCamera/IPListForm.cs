/*
 * Grid dialog shared by terminal and person settings. The constructor adds one column per header
 * and one row per stored array. 确定 passes the whole grid to the save callback, which
 * TransManagement and IPClient assign to the matching IPIntercomSettings property, replacing the
 * stored list.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace ZenteRia.IPCamera
{
    /// <summary>
    /// 终端设置、人员设置共用的列表对话框：一行一条，确定时整表写回
    /// </summary>
    public class IPListForm : Form
    {
        private DataGridView grid = new DataGridView { Dock = DockStyle.Fill, AllowUserToAddRows = true, AllowUserToDeleteRows = true };

        protected IPListForm(string title, string[] headers, List<string[]> rows, Action<List<string[]>> save)
        {
            Text = title;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(460, 320);
            foreach (string header in headers)
                grid.Columns.Add(header, header);
            foreach (string[] row in rows)
                grid.Rows.Add(row);
            Button btOk = new Button { Text = "确定", DialogResult = DialogResult.OK };
            Button btClose = new Button { Text = "取消", DialogResult = DialogResult.Cancel };
            FlowLayoutPanel panel = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 36 };
            panel.Controls.AddRange(new Control[] { btClose, btOk });
            Controls.Add(grid);
            Controls.Add(panel);
            CancelButton = btClose;
            // Runs before the OK DialogResult closes the form. The trailing new-row placeholder is
            // skipped, and an empty cell becomes "" because Convert.ToString returns an empty
            // string for null, so every saved array has one entry per column.
            btOk.Click += (s, e) => save(grid.Rows.Cast<DataGridViewRow>().Where(r => !r.IsNewRow)
                .Select(r => r.Cells.Cast<DataGridViewCell>().Select(c => Convert.ToString(c.Value)).ToArray()).ToList());
        }
    }

    /// <summary>
    /// 终端设置
    /// </summary>
    public class TransManagement : IPListForm
    {
        /// <summary>
        /// The stored terminals are read once, when the form is built.
        /// </summary>
        public TransManagement()
            : base("终端设置", new[] { "编号", "名称", "IP地址" }, IPIntercomSettings.terminals, rows => IPIntercomSettings.terminals = rows)
        {
        }
    }

    /// <summary>
    /// 人员设置
    /// </summary>
    public class IPClient : IPListForm
    {
        public IPClient()
            : base("人员设置", new[] { "编号", "姓名", "终端编号" }, IPIntercomSettings.clients, rows => IPIntercomSettings.clients = rows)
        {
        }
    }
}
