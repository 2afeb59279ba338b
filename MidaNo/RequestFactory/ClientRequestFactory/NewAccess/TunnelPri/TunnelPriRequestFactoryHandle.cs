/*
 * Wraps each tunnel_pri change in a TunnelPriUpdateRequestFactory, whatever its SQL type, and
 * passes the handle's type along with it.
 */
using ZenteRia.Model.Message;
using ZenteRia.Model.RequestFactory;
using MidaNo.Message;

namespace MidaNo.RequestFactory.ClientRequestFactory.NewAccess.TunnelPri
{
    class TunnelPriRequestFactoryHandle : RequestFactoryHandleBase
    {

        /// <summary>
        /// This type goes unchanged to every factory created below.
        /// </summary>
        public TunnelPriRequestFactoryHandle(SqlType type):base(type)
        {

        }

        /// <summary>
        /// Every SQL type yields a factory.
        /// </summary>
        public override RequestFactoryBase getRequestFactory(InputSqlNoInqueryMessage message)
        {
            return new TunnelPriUpdateRequestFactory(message,type);
        }
    }
}
