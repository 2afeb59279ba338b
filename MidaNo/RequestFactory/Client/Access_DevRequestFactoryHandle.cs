/*
 * Picks the access-device request factory from the command type stored at construction; the
 * message is passed on unparsed.
 */
using MidaNo.Message;
using ZenteRia.Model.RequestFactory;

namespace MidaNo.RequestFactory.Client
{
    public class Access_DevRequestFactoryHandle:RequestFactoryHandleBase
    {
        public Access_DevRequestFactoryHandle(SqlType type) : base(type)
        { }
        /// <summary>
        /// Only updates produce a factory. Inserts and deletes return null.
        /// </summary>
        public override RequestFactoryBase getRequestFactory(InputSqlNoInqueryMessage message)
        {
            if (type == SqlType.Update)
            {
                // Each call builds a new factory, so parsed values never carry from one command to
                // the next.
                return new Access_DevUpdateRequestFactory(message);
            }
            return null;
        }
    }
}
