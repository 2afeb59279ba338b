using MidaNo.Message;

namespace ZenteRia.Model.RequestFactory
{
    /// <summary>
    /// Handle of one table: picks the factory for the statement kind it was built with.
    /// </summary>
    public abstract class RequestFactoryHandleBase
    {
        protected RequestFactoryHandleBase(SqlType type)
        {
            this.type = type;
        }

        public SqlType type { get; private set; }

        /// <summary>
        /// Null when the table has no factory for this statement kind.
        /// </summary>
        public abstract RequestFactoryBase getRequestFactory(InputSqlNoInqueryMessage message);
    }
}
