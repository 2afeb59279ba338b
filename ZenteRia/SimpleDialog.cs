using System;
using System.Data;
using System.Windows.Forms;
using SysaniaCommon;

namespace ZenteRia
{
    /// <summary>
    /// Base of the menu dialogs built in code: a column of labelled fields with the buttons
    /// below.
    /// </summary>
    public class SimpleDialog : Form
    {
        private readonly TableLayoutPanel table = new TableLayoutPanel { ColumnCount = 2, AutoSize = true, Padding = new Padding(8) };

        public SimpleDialog(string title)
        {
            Text = title;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterScreen;
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;
            Controls.Add(table);
        }

        protected T addRow<T>(string label, T control) where T : Control
        {
            table.Controls.Add(new Label { Text = label, AutoSize = true, Anchor = AnchorStyles.Left });
            table.Controls.Add(control);
            return control;
        }

        /// <summary>
        /// Adds the action button and a close button.
        /// </summary>
        protected Button addButtons(string text, EventHandler action)
        {
            Button button = new Button { Text = text, AutoSize = true };
            button.Click += action;
            Button close = new Button { Text = "关闭", DialogResult = DialogResult.Cancel };
            table.Controls.Add(button);
            table.Controls.Add(close);
            CancelButton = close;
            return button;
        }

        /// <summary>
        /// A grid over a table of the database, showing the given columns.
        /// </summary>
        protected DataGridView addGrid(DataTable dt, params DataGridViewColumn[] columns)
        {
            DataGridView grid = new DataGridView { Width = 520, Height = 360, AllowUserToAddRows = false, AllowUserToDeleteRows = false, AutoGenerateColumns = false };
            grid.Columns.AddRange(columns);
            grid.DataSource = dt;
            return addRow("", grid);
        }

        protected static DataGridViewTextBoxColumn textColumn(string column, string header, bool readOnly)
        {
            return new DataGridViewTextBoxColumn { DataPropertyName = column, HeaderText = header, ReadOnly = readOnly, Width = 140 };
        }

        /// <summary>
        /// A drop-down column showing the enum values by their descriptions, bound to an integer
        /// column of the grid's table.
        /// </summary>
        protected static DataGridViewComboBoxColumn enumColumn<T>(DataTable dt, string column, string header, params T[] values) where T : struct
        {
            DataTable items = new DataTable();
            items.Columns.Add("value", dt.Columns[column].DataType);
            items.Columns.Add("name", typeof(string));
            foreach (T value in values)
                items.Rows.Add(Convert.ChangeType(value, dt.Columns[column].DataType), EnumToString.GetName(value));
            return new DataGridViewComboBoxColumn { DataPropertyName = column, HeaderText = header, DataSource = items, ValueMember = "value", DisplayMember = "name", Width = 160 };
        }
    }
}
