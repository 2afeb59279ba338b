/*
 * Routes privilege-group commands to a new factory of the matching kind, chosen by the command
 * type fixed at construction.
 */
using MidaNo.Message;
using ZenteRia.Model.RequestFactory;

namespace MidaNo.RequestFactory.Client
{
    public class PriGroupRequestFactoryHandle:RequestFactoryHandleBase
    {
        public PriGroupRequestFactoryHandle(SqlType type) : base(type)
        { }
        /// <summary>
        /// Maps each command type to its privilege-group factory. Any other type returns null.
        /// </summary>
        public override RequestFactoryBase getRequestFactory(InputSqlNoInqueryMessage message)
        {
            if (type == SqlType.Update)
            {
                return new PriGroupUpdateRequestFactory(message);
            }
            else if (type == SqlType.Insert)
            {
                return new PriGroupInsertRequestFactory(message);
            }
            else if (type == SqlType.Delete)
            {
                // The delete factory removes one group when di and mi are both above 0, resends
                // all groups when only di is, and targets every controller when di is missing.
                return new PriGroupDeleteRequestFactory(message);
            }
            return null;
        }
    }
}
