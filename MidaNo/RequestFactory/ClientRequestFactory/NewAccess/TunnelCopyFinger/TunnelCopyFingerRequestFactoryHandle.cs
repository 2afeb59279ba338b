/*
 * Builds the copy-fingerprint factory only when the handle was created for inserts. The check uses
 * the handle's own type, not anything in the message.
 */
using ZenteRia.Model.Message;
using ZenteRia.Model.RequestFactory;
using MidaNo.Message;

namespace MidaNo.RequestFactory.ClientRequestFactory.NewAccess.TunnelCopyFinger
{
    class TunnelCopyFingerRequestFactoryHandle : RequestFactoryHandleBase
    {

        public TunnelCopyFingerRequestFactoryHandle(SqlType type) : base(type)
        {

        }

        public override RequestFactoryBase getRequestFactory(InputSqlNoInqueryMessage message)
        {
            // Only inserts produce a copy command; other SQL types return null.
            if (this.type == SqlType.Insert)
            {
                // No SQL type is passed, because that factory always reads the tunnel with
                // SqlType.Insert.
                return new TunnelCopyFingerInsertRequestFactory(message);
            }
            else
                return null;
        }
    }
}
