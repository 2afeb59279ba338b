/*
 * Handles a device delete command. With a positive di, it marks the factory as deleting a device,
 * queues that id and prepares an OutputDeleteDeviceMessage filled with it. A missing, unparsable
 * or non-positive di leaves all of these unset.
 */
using MidaNo.Message;
using MidaNo.Request;

namespace MidaNo.RequestFactory.Client
{
    public class DeviceDeleteRequestFactory:DeleteRequestFactoryBase
    {
        public DeviceDeleteRequestFactory(InputSqlNoInqueryMessage message) : base(message) { }
        public override string FactoryName
        {
            get { return "设备删除"; }
        }

        protected override void handleDelete()
        {
            int devID = getDeviceID();
            if (devID > 0)
            {
                deleteDevice = true;
                requestIDList.Add(devID);
                OutPutMessage = new OutputDeleteDeviceMessage();
                OutPutMessage.fillData(devID);
            }
        }
    }
}
