/*
 * RequestFactoryManagement makes this handle for the ngroup table. getRequestFactory turns the
 * stored statement kind into a new factory wrapping the message, with one factory class per kind.
 */
using MidaNo.Message;
using ZenteRia.Model.RequestFactory;

namespace MidaNo.RequestFactory.Client
{
    /// <summary>
    /// Maps insert, update and delete on the ngroup table.
    /// </summary>
    public class NGroupRequestFactoryHandle : RequestFactoryHandleBase
    {
        public NGroupRequestFactoryHandle(SqlType type) : base(type) { }
        public override RequestFactoryBase getRequestFactory(InputSqlNoInqueryMessage message)
        {
            switch (type)
            {
                case SqlType.Update:
                    return new NGroupUpdateRequestFactory(message);
                case SqlType.Insert:
                    return new NGroupInsertRequestFactory(message);
                case SqlType.Delete:
                    return new NGroupDeleteRequestFactory(message);
            }
            // Reached only for a kind other than update, insert or delete, such as None.
            return null;
        }
    }
}
