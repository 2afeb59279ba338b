using SysaniaCommon;
using SysaniaCommon.Text;
using NormeTec;

namespace MidaNo.Message
{

    public class InputSqlNoInqueryMessage : InputMessageBase
    {
        public InputSqlNoInqueryMessage(string msg)
            : base(msg)
        {
        }
        protected override void doValidateData()
        {
            base.doValidateData();
            responseMessage = new OutputSqlMessage();
            initResponseMessage();
        }
        protected override object doGetResult()
        {
            if (ApplicationInfo.RunApplication)
                return DataBaseRequestHandleCenter.Instance.localRequestOk(this.SourceData, Parms);
            return false;
        }
    }
}
