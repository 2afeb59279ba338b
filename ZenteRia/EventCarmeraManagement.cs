/*
 * Shows every ED row's code, name and linked camera tunnel in a grid, with the tunnel picked from
 * the CameraTunnel values. On 保存 it writes the edited rows back and closes only when every update
 * succeeded. rc is derived from the tunnel and is not edited directly.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using NormeTec;
using ZenteRia.Model.Event;

namespace ZenteRia
{
    /// <summary>
    /// 事件联动监控管理: the camera tunnel each event type is linked to (ED.CT; ED.RC marks the
    /// events that report to a camera). A change needs a restart.
    /// </summary>
    public class EventCarmeraManagement : SimpleDialog
    {
        public bool bchange = false;
        private DataTable events = DataBaseRequestHandleCenter.Instance.localRequestDataTable("select et, ed, ct from ed order by et");

        public EventCarmeraManagement() : base("事件联动监控管理")
        {
            addGrid(events, textColumn("ET", "事件代码", true), textColumn("ED", "事件名称", true),
                enumColumn(events, "CT", "联动摄像头通道", (CameraTunnel[])Enum.GetValues(typeof(CameraTunnel))));
            addButtons("保存", (s, e) =>
            {
                if (save(events))
                    Close();
                else
                    MessageBox.Show(this, "保存失败");
            });
        }

        public bool save(DataTable dt)
        {
            bool result = true;
            // Only edited rows are written; GetChanges gives null when no row was edited, and then
            // bchange stays false.
            DataTable changes = dt.GetChanges(DataRowState.Modified);
            if (changes == null)
                return true;
            foreach (DataRow dr in changes.Rows)
            {
                int tunnel = Convert.ToInt32(dr["ct"]);
                // rc is 0 for CameraTunnel.Disable and 1 for any other tunnel; &= lets every row
                // still be tried after one update fails.
                result &= DataBaseRequestHandleCenter.Instance.localRequestOk("update ed set ct=@ct, rc=@rc where et=@et",
                    new Dictionary<string, object> { { "ct", tunnel }, { "rc", tunnel == (int)CameraTunnel.Disable ? 0 : 1 }, { "et", dr["et"] } });
            }
            bchange = true;
            return result;
        }
    }
}
