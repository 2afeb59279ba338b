/*
 * Chosen by RequestFactoryManagement for the accesstunnel_request table, this handle stores the
 * statement kind at construction and wraps each message in a fresh update factory.
 */
using MidaNo.Message;
using ZenteRia.Model.RequestFactory;

namespace MidaNo.RequestFactory.Client
{
    /// <summary>
    /// Only updates are handled.
    /// </summary>
    public class AccessTunnel_RequestRequestFactoryHandle : RequestFactoryHandleBase
    {
        public AccessTunnel_RequestRequestFactoryHandle(SqlType type) : base(type) { }
        public override RequestFactoryBase getRequestFactory(InputSqlNoInqueryMessage message)
        {
            switch (this.type)
            {
                case SqlType.Update:
                    return new AccessTunnel_RequestdUpdateRequestFactory(message);
            }
            // An insert or delete yields null here, and the caller then skips handleFactory.
            return null;
        }
    }
}
