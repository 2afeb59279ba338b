/*
 * Login reply: a result-only response whose request type is the Login name.
 */
using SysaniaCommon;
using SysaniaCommon.Text;
using NormeTec;
using ZenteRia.Model.Message;

namespace MidaNo.Message
{
    public class OutputLoginMessage : OutPutResponseNoDataTableMessage
    {
        public OutputLoginMessage()
        {
            requestType = EnumToString.GetName(InputMessageType.Login);
        }
    }
}
