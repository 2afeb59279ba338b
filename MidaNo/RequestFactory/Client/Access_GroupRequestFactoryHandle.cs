/*
 * RequestFactoryManagement creates this handle for the access_group table. getRequestFactory reads
 * the kind kept by the base constructor and builds a new factory around the message on each call.
 */
using MidaNo.Message;
using ZenteRia.Model.RequestFactory;

namespace MidaNo.RequestFactory.Client
{
    /// <summary>
    /// Only updates are handled.
    /// </summary>
    public class Access_GroupRequestFactoryHandle : RequestFactoryHandleBase
    {
        public Access_GroupRequestFactoryHandle(SqlType type) : base(type) { }
        public override RequestFactoryBase getRequestFactory(InputSqlNoInqueryMessage message)
        {
            switch (this.type)
            {
                case SqlType.Update:
                    return new Access_GroupUpdateRequestFactory(message);
            }
            return null;
        }
    }
}
