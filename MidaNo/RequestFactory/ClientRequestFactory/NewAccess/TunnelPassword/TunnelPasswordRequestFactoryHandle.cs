/*
 * Handler for tunnel_password changes. For any SQL type, it wraps each message in a
 * TunnelPasswordUpdateRequestFactory and passes that type along.
 */
using ZenteRia.Model.Message;
using ZenteRia.Model.RequestFactory;
using MidaNo.Message;

namespace MidaNo.RequestFactory.ClientRequestFactory.NewAccess.TunnelPassword
{
    class TunnelPasswordRequestFactoryHandle : RequestFactoryHandleBase
    {

        public TunnelPasswordRequestFactoryHandle(SqlType type):base(type)
        {

        }

        public override RequestFactoryBase getRequestFactory(InputSqlNoInqueryMessage message)
        {
            return new TunnelPasswordUpdateRequestFactory(message,type);
        }
    }
}
