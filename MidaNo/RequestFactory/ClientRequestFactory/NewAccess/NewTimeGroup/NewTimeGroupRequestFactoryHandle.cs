/*
 * Picks the factory for a time group change from the SQL type fixed when the handle was built, not
 * from the message itself. Only Update produces a NewTimeGroupUpdateRequestFactory, which pushes
 * SendTunnelTime to each tunnel that uses the group.
 */
using ZenteRia.Model.Message;
using ZenteRia.Model.RequestFactory;
using MidaNo.Message;

namespace MidaNo.RequestFactory.ClientRequestFactory.NewAccess.NewTimeGroup
{
    class NewTimeGroupRequestFactoryHandle : RequestFactoryHandleBase
    {

        public NewTimeGroupRequestFactoryHandle(SqlType type):base(type)
        {

        }

        public override RequestFactoryBase getRequestFactory(InputSqlNoInqueryMessage message)
        {
            // Only updates to a time group are pushed; inserts and deletes return null.
            if (this.type == SqlType.Update)
            {
                // The type passed on here is always Update.
                return new NewTimeGroupUpdateRequestFactory(message, type);
            }
            else
                return null;
        }
    }


}
