/*
 * Base for delete factories: it sends all handling to handleDelete and reads only where-clause
 * pairs.
 */
using MidaNo.Message;
using ZenteRia.Model.RequestFactory;

namespace MidaNo.RequestFactory.Client
{
    public abstract class DeleteRequestFactoryBase : ClientRequestFactoryBase
    {
        public DeleteRequestFactoryBase(InputSqlNoInqueryMessage message)
            : base(message)
        { }
        /// <summary>
        /// Sealed, so every delete factory runs through handleDelete.
        /// </summary>
        public sealed override void handleFactory()
        {
            handleDelete();
        }

        protected abstract void handleDelete();

        /// <summary>
        /// Runs the base condition parser in place of setting parsing, so Parms stays empty and
        /// deletes are driven only by the where clause.
        /// </summary>
        protected sealed override void getParms()
        {
            base.getConditions();
        }
        protected override void getConditions()
        {
            base.getConditions();
        }
    }
}
