/*
 * Wraps every tunnel_schedule change in a TunnelScheduleUpdateRequestFactory, passing on the SQL
 * type fixed at construction.
 */
using ZenteRia.Model.Message;
using ZenteRia.Model.RequestFactory;
using MidaNo.Message;

namespace MidaNo.RequestFactory.ClientRequestFactory.NewAccess.TunnelSchedule
{
    class TunnelScheduleRequestFactoryHandle : RequestFactoryHandleBase
    {

        /// <summary>
        /// Each factory from this handle gets this type.
        /// </summary>
        public TunnelScheduleRequestFactoryHandle(SqlType type):base(type)
        {

        }

        /// <summary>
        /// Every SQL type yields a factory.
        /// </summary>
        public override RequestFactoryBase getRequestFactory(InputSqlNoInqueryMessage message)
        {
            return new TunnelScheduleUpdateRequestFactory(message, type);
        }
    }
}
