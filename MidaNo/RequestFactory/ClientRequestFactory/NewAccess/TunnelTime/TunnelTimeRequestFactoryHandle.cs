/*
 * Handler for tunnel_time changes. For any SQL type, it wraps every message in a
 * TunnelTimeUpdateRequestFactory carrying that type.
 */
using ZenteRia.Model.Message;
using ZenteRia.Model.RequestFactory;
using MidaNo.Message;

namespace MidaNo.RequestFactory.ClientRequestFactory.NewAccess.TunnelTime
{
    class TunnelTimeRequestFactoryHandle : RequestFactoryHandleBase
    {

        public TunnelTimeRequestFactoryHandle(SqlType type):base(type)
        {

        }

        public override RequestFactoryBase getRequestFactory(InputSqlNoInqueryMessage message)
        {
            return new TunnelTimeUpdateRequestFactory(message,type);
        }
    }
}
