/*
 * Base of outgoing messages: it wraps content in <Message> tags and defaults Result to "true".
 * getDataFromDataTable turns a DataTable into one XML-like record per row. It uses the public
 * RecordName pair as the row tag, so subclasses change those fields before calling it to get other
 * row tags. Each column becomes an element named after the column.
 */
using System;
using System.Data;
using System.Linq;
using System.Security;
using System.Text;
using SysaniaCommon;

namespace ZenteRia.Model.Message
{
    public abstract class OutPutMessageBase : MessageBase, IFillData
    {
        public OutPutMessageBase()
        {
            this.Header = @"<Message>";
            this.Result = @"true";
            this.Footer = @"</Message>";
        }

        /// <summary>
        /// 返回的结果
        /// </summary>
        public string Result
        {
            get;
            set;
        }

        public virtual void fillData(object data)
        {
        }

        protected string getDataFromDataTable(DataTable dataTable)
        {
            #region 组装字符串
            StringBuilder stringBuilder = new StringBuilder();
            //遍历每一项
            foreach (DataRow dr in dataTable.Rows)
            {
                //一条数据
                stringBuilder.Append(this.RecordName);
                //遍历列
                foreach (DataColumn dc in dataTable.Columns)
                {
                    // Binary cells are uuencoded first and then escaped like every other cell.
                    if (dr[dc] is byte[])
                    {
                        stringBuilder.Append(string.Format("<{0}>{1}</{0}>", dc.ColumnName, SecurityElement.Escape(EncodeAndDecode.uuencode((byte[])dr[dc]))));
                    }
                    else
                    {
                        // SecurityElement.Escape replaces <, >, &, double quote and apostrophe,
                        // and a DBNull cell becomes an empty string. For example, column ar
                        // holding a<b gives <ar>a&lt;b</ar>.
                        stringBuilder.Append(string.Format("<{0}>{1}</{0}>", dc.ColumnName, SecurityElement.Escape(Convert.ToString(dr[dc]))));
                    }
                }
                stringBuilder.Append(this.RecordNameEnd + Environment.NewLine);
            }
            return stringBuilder.ToString();
            #endregion 组装字符串
        }

        public string RecordName = @"<Record>";
        public string RecordNameEnd = @"</Record>";
        protected string RequestTypeEnd = @"</RequestType>";
        protected string RequestTypeStart = @"<RequestType>";
    }
}
