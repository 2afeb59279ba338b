/*
 * Base for update factories that sends all handling through handleUpdate.
 */
using MidaNo.Message;
using ZenteRia.Model.RequestFactory;

namespace MidaNo.RequestFactory.Client
{
    public abstract class UpdateRequestFactoryBase : ClientRequestFactoryBase
    {
        public UpdateRequestFactoryBase(InputSqlNoInqueryMessage message)
            : base(message)
        { }
        /// <summary>
        /// Sealed, so every update factory runs through handleUpdate.
        /// </summary>
        public sealed override void handleFactory()
        {
            handleUpdate();
        }

        /// <summary>
        /// Parsing is inherited unchanged: settings come from the text before where, and the device
        /// from the di condition.
        /// </summary>
        protected abstract void handleUpdate();
    }
}
