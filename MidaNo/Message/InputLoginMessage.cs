/*
 * Login command: validation parses the command text through the base class and prepares a login
 * reply, and the result is the local query's table, or the integer 3 when the application is not
 * running.
 */
using SysaniaCommon;
using SysaniaCommon.Text;
using NormeTec;

namespace MidaNo.Message
{
    public class InputLoginMessage : InputMessageBase
    {
        public InputLoginMessage(string msg)
            : base(msg)
        {
        }
        protected override object doGetResult()
        {
            if (ApplicationInfo.RunApplication)
                return DataBaseRequestHandleCenter.Instance.localRequestDataTable(this.SourceData, Parms);
            return 3;
        }
        protected override void doValidateData()
        {
            base.doValidateData();
            responseMessage = new OutputLoginMessage();
            initResponseMessage();
        }
    }
}
