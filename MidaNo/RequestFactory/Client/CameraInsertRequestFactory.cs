/*
 * Handles insertion of a camera row. The IP and BRAND values come from the inserted parameters.
 * When BRAND is "2" and IP parses as a positive byte, the device is queued. getRequest then sends
 * a SendIPCameraRequest for that id.
 */
using MidaNo.Message;
using MidaNo.Request;
using NormeTec;
using System;
using System.Collections.Generic;

namespace MidaNo.RequestFactory.Client
{
    public class CameraInsertRequestFactory : InsertRequestFactoryBase
    {
        private byte id;
        private int devID;
        private FingerDataHelper helper = new FingerDataHelper();
        public CameraInsertRequestFactory(InputSqlNoInqueryMessage message) : base(message) { }
        public override string FactoryName
        {
            get { return "插入IP设置：" + id; }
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
        /// Table name that the insert base class matches statements against.
        /// </summary>
        protected override string tableName
        {
            get { return "cameras"; }
        }
        /// <summary>
        /// Reads the inserted values through getParmsValue, unlike the update and delete factories,
        /// which read conditions.
        /// </summary>
        protected override void handleInsert()
        {
            devID = this.getDeviceID();
            if (devID > 0)
            {
                string ip = this.getParmsValue("IP");
                string brand = this.getParmsValue("BRAND");
                // Trims BRAND before comparing, so " 2 " is accepted.
                if (!string.IsNullOrWhiteSpace(brand) && "2".Equals(brand.Trim()))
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
        /// <summary>
        /// Column names registered for the camera table. They cover the device, tunnel, IP, brand,
        /// credentials, port and remark.
        /// </summary>
        protected override void addTableItems()
        {
            tableItems.Add("di");
            tableItems.Add("DEVICETUNNEL");
            tableItems.Add("IP");
            tableItems.Add("TUNNEL");
            tableItems.Add("BRAND");
            tableItems.Add("UNM");
            tableItems.Add("PSW");
            tableItems.Add("PORT");
            tableItems.Add("REMARK");
        }
    }
}
