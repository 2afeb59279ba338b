/*
 * Base message model holding one integer businessType value that callers set freely.
 */
using MidaNo.Message.OutPut;

namespace MidaNo.Message.MsgModle
{
    public class MsgModelBase
    {
        public int businessType
        {
            get;
            set;
        }
    }
}
