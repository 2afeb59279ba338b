/*
 * Base for outgoing <Message> replies: subclasses override fillData to build Message, and
 * getDataFromDataTable renders table rows between the RecordName tags, which subclasses may swap.
 */
using System;
using System.Linq;
using System.Text;
using SysaniaCommon.Text;
using System.Data;
using SysaniaCommon;

namespace MidaNo.Message
{
    /// <summary>
    /// 消息输出基类
    /// </summary>
    public abstract class OutPutMessageBase : MessageBase, IFillData
    {
        protected string RequestTypeEnd = "</RequestType>";
        protected string RequestTypeStart = "<RequestType>";
        public string RecordName = "<Record>";
        public string RecordNameEnd = "</Record>";

        public OutPutMessageBase()
        {
            Header = "<Message>";
            Result = "true";
            Footer = "</Message>";

        }
        public string Result { get; set; }
        /// <summary>
        /// Does nothing here, so Message stays unset unless a subclass overrides it.
        /// </summary>
        public virtual void fillData(object data)
        {

        }

        /// <summary>
        /// Each row becomes one line; for example id=1 and name=A give
        /// &lt;Record&gt;&lt;id&gt;1&lt;/id&gt;&lt;name&gt;A&lt;/name&gt;&lt;/Record&gt;. byte[]
        /// cells are uuencoded, and other cells use their string form.
        /// </summary>
        protected string getDataFromDataTable(DataTable dataTable)
        {
            StringBuilder sb = new StringBuilder();
            foreach (DataRow dr in dataTable.Rows)
            {
                sb.Append(RecordName);
                foreach (DataColumn dc in dataTable.Columns)
                {
                    if (dr[dc] is byte[])
                        sb.Append(string.Format("<{0}>{1}</{0}>", dc.ColumnName, EncodeAndDecode.uuencode((byte[])dr[dc])));
                    else
                        sb.Append(string.Format("<{0}>{1}</{0}>", dc.ColumnName, dr[dc]));
                }
                sb.Append(RecordNameEnd + Environment.NewLine);
            }
            return sb.ToString();
        }
    }
}
