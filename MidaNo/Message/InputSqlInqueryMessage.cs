/*
 * Query command: after the base parsing it prepares a SQL reply, and its result is the DataTable
 * from the local database, or an empty DataTable when the application is not running.
 */
using SysaniaCommon;
using SysaniaCommon.Text;
using NormeTec;
using System.Data;
using ZenteRia.Model.Message;

namespace MidaNo.Message
{
    public class InputSqlInqueryMessage : InputMessageBase
    {
        public InputSqlInqueryMessage(string msg)
            : base(msg)
        {
        }
        protected override void doValidateData()
        {
            base.doValidateData();
            responseMessage = new OutputSqlInqueryMessage();
            initResponseMessage();
        }
        protected override object doGetResult()
        {
            if (ApplicationInfo.RunApplication)
                return DataBaseRequestHandleCenter.Instance.localRequestDataTable(this.SourceData, Parms);
            return new DataTable();
        }
    }
}
