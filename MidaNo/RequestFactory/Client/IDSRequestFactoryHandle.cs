/*
 * Selects the factory for card commands by SQL type. Delete maps to IDSDeleteRequestFactory and
 * Update to IDSUpdateRequestFactory. Any other type returns null.
 */
using MidaNo.Message;
using MidaNo.RequestFactory.Client;
using ZenteRia.Model.RequestFactory;

namespace MidaNo.RequestFactory.Client
{
    public class IDSRequestFactoryHandle:RequestFactoryHandleBase
    {
        public IDSRequestFactoryHandle(SqlType type) : base(type)
        { }
        public override RequestFactoryBase getRequestFactory(InputSqlNoInqueryMessage message)
        {
            if (type == SqlType.Delete)
            {
                return new IDSDeleteRequestFactory(message);
            }
            else if (type == SqlType.Update)
            {
                return new IDSUpdateRequestFactory(message);
            }
            return null;
        }
    }
}
