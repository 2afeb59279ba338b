/*
 * Base of the text messages. Subclasses set Header and Footer and build the final text into
 * Message, while any caller can set SourceData.
 */
namespace ZenteRia.Model.Message
{
    public class MessageBase
    {
        protected Model.RequestFactory.SqlType currentSqlType { get; set; } = RequestFactory.SqlType.None;
        public MessageBase()
        {
        }

        public string Header
        {
            get;
            protected set;
        }

        public string Footer
        {
            get;
            protected set;
        }

        public string SourceData { get; set; }

        public string Message { get; protected set; }
    }
}
