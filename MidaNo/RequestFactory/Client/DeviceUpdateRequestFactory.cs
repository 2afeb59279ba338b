/*
 * Handles a device update. Either the ai or the dnm parameter triggers a region tree message. Only
 * dnm with a positive di queues the device, for which getRequest builds one
 * ChangeDeviceSettingsRequest.
 */
using System.Collections.Generic;
using MidaNo.Message;
using MidaNo.Request;
using SysaniaCommon;

namespace MidaNo.RequestFactory.Client
{
    public class DeviceUpdateRequestFactory:UpdateRequestFactoryBase
    {
        public DeviceUpdateRequestFactory(InputSqlNoInqueryMessage message):base(message)
        { }
        public override string FactoryName
        {
            get { return "更新设备"; }
        }
        protected override void handleUpdate()
        {
                if (haveParm("ai"))
                {
                    generatRegionTreeMessage();
                }
                // With both ai and dnm present, generatRegionTreeMessage runs twice, and ai alone
                // queues no device.
                if (haveParm("dnm"))
                {
                    int devID = getDeviceID();
                    generatRegionTreeMessage();
                    if (devID > 0)
                    {
                        requestIDList.Add(devID);
                    }
                }
        }
        public override List<ControllerRequestBase> getRequest(DeviceBase device)
        {
            return new List<ControllerRequestBase>() { new ChangeDeviceSettingsRequest(device) };
        }
    }
}
