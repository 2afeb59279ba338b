/*
 * Routes device-table commands to a new factory of the matching kind, chosen by the command type
 * fixed at construction.
 */
using MidaNo.RequestFactory.Client;
using MidaNo.Message;
using ZenteRia.Model.RequestFactory;

namespace MidaNo.RequestFactory.Client
{
    public class DeviceRequestFactoryHandle:RequestFactoryHandleBase
    {
        public DeviceRequestFactoryHandle(SqlType type)
            :base(type)
        { }
        /// <summary>
        /// Maps each command type to its device factory. Other types return null.
        /// </summary>
        public override RequestFactoryBase getRequestFactory(InputSqlNoInqueryMessage message)
        {
            if (type == SqlType.Update)
            {
                return new DeviceUpdateRequestFactory(message);
            }
            else if (type == SqlType.Delete)
            {
                // The delete factory queues the di number from the where clause, and prepares the
                // delete-device message, only when that number is above 0.
                return new DeviceDeleteRequestFactory(message);
            }
            else if (type == SqlType.Insert)
            {
                return new DeviceInsertRequestFactory(message);
            }
            else
            {
                return null;
            }
        }
    }
}
