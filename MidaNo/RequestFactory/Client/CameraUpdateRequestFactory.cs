/*
 * Handles an update of a camera row. It reads the "ip" and "BRAND" conditions and queues the
 * device when the brand is exactly "2" and ip is a positive byte. It then sends a
 * SendIPCameraRequest for that id, without the deleted flag.
 */
using MidaNo.Message;
using MidaNo.Request;
using NormeTec;
using System;
using System.Collections.Generic;

namespace MidaNo.RequestFactory.Client
{
    public class CameraUpdateRequestFactory : UpdateRequestFactoryBase
    {
        private int devID;
        private byte id;
        private FingerDataHelper helper = new FingerDataHelper();
        public CameraUpdateRequestFactory(InputSqlNoInqueryMessage message) : base(message) { }
        public override string FactoryName
        {
            get { return "更新IP设置:" + id; }
        }
        public override List<ControllerRequestBase> getRequest(DeviceBase device)
        {
            List<ControllerRequestBase> requestList = new List<ControllerRequestBase>();
            if (id > 0)
            {
                requestList.Add(new SendIPCameraRequest(device, id));
            }
            return requestList;
        }
        /// <summary>
        /// The device id must be positive before the conditions are read at all.
        /// </summary>
        protected override void handleUpdate()
        {
            devID = getDeviceID();
            if (devID > 0)
            {
                string ip = getConditionValue("ip");
                string brand = getConditionValue("BRAND");
                // An untrimmed comparison, so only the exact text "2" passes.
                if (!string.IsNullOrWhiteSpace(brand) && "2".Equals(brand))
                {
                    if (!string.IsNullOrWhiteSpace(ip))
                    {
                        // A value that is not a byte, for example "300", leaves id at 0, and no
                        // device is queued.
                        byte.TryParse(ip, out id);
                    }
                    if (id > 0)
                    {
                        requestIDList.Add(devID);
                    }
                }
            }
        }
    }
}
