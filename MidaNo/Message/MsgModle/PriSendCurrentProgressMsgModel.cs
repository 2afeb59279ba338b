/*
 * Holds an integer current value and a text message describing progress; neither field has range
 * or null checks.
 */
using MidaNo.Message.OutPut;

namespace MidaNo.Message.MsgModle
{
    /// <summary>
    /// 设置下发当前进度
    /// </summary>
    public class PriSendCurrentProgressMsgModel
    {
        public int CurrentValue
        {
            get;
            set;
        }

        public string CurrentMsg
        {
            get;
            set;
        }
    }
}
