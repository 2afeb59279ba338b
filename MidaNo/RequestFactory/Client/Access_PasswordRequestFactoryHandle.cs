/*
 * Picks the request factory for password commands by SQL type. Only an update yields a factory, an
 * Access_PasswordUpdateRequestFactory. Every other type returns null, which callers must handle.
 */
using MidaNo.Message;
using ZenteRia.Model.RequestFactory;

namespace MidaNo.RequestFactory.Client
{
    public class Access_PasswordRequestFactoryHandle:RequestFactoryHandleBase
    {
        public Access_PasswordRequestFactoryHandle(SqlType type) : base(type)
        { }
        public override RequestFactoryBase getRequestFactory(InputSqlNoInqueryMessage message)
        {
            if (type == SqlType.Update)
            {
                return new Access_PasswordUpdateRequestFactory(message);
            }
            return null;
        }
    }
}
