/*
 * Turns every tunnel combination change into a TunnelComboUpdateRequestFactory, and never returns
 * null.
 */
using ZenteRia.Model.Message;
using ZenteRia.Model.RequestFactory;
using MidaNo.Message;

namespace MidaNo.RequestFactory.ClientRequestFactory.NewAccess.TunnelCombo
{
    class TunnelComboRequestFactoryHandle : RequestFactoryHandleBase
    {

        /// <summary>
        /// The type set here is passed to every factory that this handle creates.
        /// </summary>
        public TunnelComboRequestFactoryHandle(SqlType type):base(type)
        {

        }

        /// <summary>
        /// Every SQL type yields a factory.
        /// </summary>
        public override RequestFactoryBase getRequestFactory(InputSqlNoInqueryMessage message)
        {
            return new TunnelComboUpdateRequestFactory(message,type);
        }
    }
}
