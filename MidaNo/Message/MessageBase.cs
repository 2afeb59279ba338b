/*
 *  Message分为输入消息(InPutMessageBase)和输出消息(OutPutMessageBase)，其中输入消息都继承IValidation接口，需要验证数据完整性；
 *  输出消息则需实现IFillData接口，需要将数据（一般为SqlDataBase类）填充到Message中。
 */


namespace MidaNo.Message
{
    /// <summary>
    /// Common holder: Header and Footer are the wrapping tags that subclasses set, Message is the
    /// full text, and SourceData is the payload.
    /// </summary>
    public class MessageBase
    {
        public MessageBase()
        {
        }
        public string Header { get; protected set; }
        public string Footer { get; protected set; }
        public string SourceData { get; set; }
        public string Message { get; protected set; }
    }
}
