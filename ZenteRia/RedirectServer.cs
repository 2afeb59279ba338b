/*
 * Collects a new server address and port plus a set of devices from the local DEVICE table, and
 * hands them to the caller through public fields. The constructor fills the checklist and
 * deviceIds in the same row order, so a checked index maps straight to its di. btOk_Click checks
 * the input, copies the chosen ids into diList and sets haveChanged before closing. The caller
 * should read ipAddr, port and diList only when haveChanged is true.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Net;
using System.Windows.Forms;
using NormeTec;

namespace ZenteRia
{
    /// <summary>
    /// 服务器迁移: the new server's address and port, and the devices (table DEVICE) to move
    /// there. Main sends them the redirect command.
    /// </summary>
    public class RedirectServer : SimpleDialog
    {
        public bool haveChanged = false;
        public string ipAddr;
        public int port;
        /// <summary>
        /// Filled only by a confirmed click; it stays empty when the dialog is closed with the
        /// close button.
        /// </summary>
        public List<int> diList = new List<int>();

        private TextBox ip;
        private NumericUpDown portBox;
        private CheckedListBox devices;
        private List<int> deviceIds = new List<int>();

        public RedirectServer() : base("服务器迁移")
        {
            ip = addRow("新服务器地址", new TextBox { Width = 160 });
            portBox = addRow("新服务器端口", new NumericUpDown { Minimum = 1000, Maximum = 65535, Value = 60110 });
            devices = addRow("迁移的设备", new CheckedListBox { Width = 320, Height = 240, CheckOnClick = true });
            foreach (DataRow dr in DataBaseRequestHandleCenter.Instance.localRequestDataTable("select di, did, dnm from device order by di").Rows)
            {
                // Kept parallel to devices.Items: row n of the query is both item n and
                // deviceIds[n].
                deviceIds.Add(Convert.ToInt32(dr["di"]));
                devices.Items.Add(string.Format("{0} ({1})", dr["dnm"], dr["did"]));
            }
            addButtons("迁移", btOk_Click);
        }

        private void btOk_Click(object sender, EventArgs e)
        {
            IPAddress address;
            if (!IPAddress.TryParse(ip.Text.Trim(), out address))
            {
                MessageBox.Show(this, "请输入正确的服务器地址");
                return;
            }
            if (devices.CheckedIndices.Count == 0)
            {
                MessageBox.Show(this, "请选择要迁移的设备");
                return;
            }
            foreach (int index in devices.CheckedIndices)
                diList.Add(deviceIds[index]);
            // Stores the parsed address's own text form rather than the raw input, so the
            // surrounding spaces are already gone.
            ipAddr = address.ToString();
            port = (int)portBox.Value;
            haveChanged = true;
            Close();
        }
    }
}
