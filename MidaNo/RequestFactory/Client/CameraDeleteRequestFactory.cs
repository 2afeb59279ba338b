/*
 * Handles deletion of a camera row by sending the device a camera request flagged as deleted. Only
 * rows whose BRAND condition is exactly "2" lead to a request. The camera key is parsed from the
 * "ip" condition as a byte. handleDelete sets id, and getRequest uses it.
 */
using MidaNo.Message;
using MidaNo.Request;
using NormeTec;
using System;
using System.Collections.Generic;

namespace MidaNo.RequestFactory.Client
{
    public class CameraDeleteRequestFactory : DeleteRequestFactoryBase
    {
        /// <summary>
        /// A byte, so values above 255 fail to parse and leave 0, which blocks any request.
        /// </summary>
        private byte id;
        private int devID;
        private FingerDataHelper helper = new FingerDataHelper();
        public CameraDeleteRequestFactory(InputSqlNoInqueryMessage message) : base(message) { }
        public override string FactoryName
        {
            get { return "删除IP设置:" + id; }
        }
        public override List<ControllerRequestBase> getRequest(DeviceBase device)
        {
            List<ControllerRequestBase> requestList = new List<ControllerRequestBase>();
            if (id > 0)
            {
                requestList.Add(new SendIPCameraRequest(device, id) { deleted = true });
            }
            return requestList;
        }
        /// <summary>
        /// Reads the condition values, that is, the delete statement's filter, not column values.
        /// </summary>
        protected override void handleDelete()
        {
            devID = this.getDeviceID();
            if (devID > 0)
            {
                string ip = getConditionValue("ip");
                string brand = getConditionValue("BRAND");
                // Compares without trimming, so " 2" does not match. The insert factory trims, but
                // this one does not.
                if (!string.IsNullOrWhiteSpace(brand) && "2".Equals(brand))
                {
                    if (!string.IsNullOrWhiteSpace(ip))
                    {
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
