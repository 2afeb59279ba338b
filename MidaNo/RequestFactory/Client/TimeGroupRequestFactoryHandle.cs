/*
 * Routes time-slot commands to a new factory of the matching kind, chosen by the command type
 * passed to the base constructor.
 */
using MidaNo.Message;
using ZenteRia.Model.RequestFactory;

namespace MidaNo.RequestFactory.Client
{
    public class TimeGroupRequestFactoryHandle:RequestFactoryHandleBase
    {
        /// <summary>
        /// The type is stored by the base class, and getRequestFactory compares it on every call.
        /// </summary>
        public TimeGroupRequestFactoryHandle(SqlType type) : base(type)
        { }
        /// <summary>
        /// Maps each command type to its time-slot factory. Any other type returns null.
        /// </summary>
        public override RequestFactoryBase getRequestFactory(InputSqlNoInqueryMessage message)
        {
            if (type == SqlType.Update)
            {
                return new TimeGroupUpdateRequestFactory(message);
            }
            else if (type == SqlType.Insert)
            {
                return new TimeGroupInsertRequestFactory(message);
            }
            else if (type == SqlType.Delete)
            {
                return new TimeGroupDeleteRequestFactory(message);
            }
            // A new factory per call keeps each command's parsed values separate.
            return null;
        }
    }
}
