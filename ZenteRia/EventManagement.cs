using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using NormeTec;
using ZenteRia.Model.Event;

namespace ZenteRia
{
    /// <summary>
    /// 事件管理: the name and level of each event definition (table ED). A change needs a restart,
    /// since the definitions are loaded once at start.
    /// </summary>
    public class EventManagement : SimpleDialog
    {
        public bool bchange = false;
        private DataTable events = DataBaseRequestHandleCenter.Instance.localRequestDataTable("select et, ed, ek from ed order by et");

        public EventManagement() : base("事件管理")
        {
            addGrid(events, textColumn("ET", "事件代码", true), textColumn("ED", "事件名称", false),
                enumColumn(events, "EK", "事件等级", EventLevel.EmergencyEvent, EventLevel.ImportantEvent, EventLevel.GeneralEvent));
            addButtons("保存", (s, e) =>
            {
                if (save(events))
                    Close();
                else
                    MessageBox.Show(this, "保存失败");
            });
        }

        /// <summary>
        /// Writes the changed rows back to ED.
        /// </summary>
        public bool save(DataTable dt)
        {
            bool result = true;
            DataTable changes = dt.GetChanges(DataRowState.Modified);
            if (changes == null)
                return true;
            foreach (DataRow dr in changes.Rows)
                result &= DataBaseRequestHandleCenter.Instance.localRequestOk("update ed set ed=@ed, ek=@ek where et=@et",
                    new Dictionary<string, object> { { "ed", dr["ed"] }, { "ek", dr["ek"] }, { "et", dr["et"] } });
            bchange = true;
            return result;
        }
    }
}
