/*
 * RequestFactoryManagement builds this handle when the table name is access_special. The statement
 * kind given to the constructor is kept by the base class, and it decides for each message whether
 * an update factory is made.
 */
using MidaNo.Message;
using ZenteRia.Model.RequestFactory;

namespace MidaNo.RequestFactory.Client
{
    /// <summary>
    /// Only updates are handled; other statement kinds give null.
    /// </summary>
    public class Access_SepcialRequestFactoryHandle : RequestFactoryHandleBase
    {
        public Access_SepcialRequestFactoryHandle(SqlType type) : base(type) { }
        public override RequestFactoryBase getRequestFactory(InputSqlNoInqueryMessage message)
        {
            switch (this.type)
            {
                case SqlType.Update:
                    return new Access_SepcialUpdateRequestFactory(message);
            }
            return null;
        }
    }
}
