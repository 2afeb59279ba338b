/*
 * Maps changes to fingerprint data, and to fingerprint request rows, onto device requests. The
 * three fingerdata factories parse wi and fi into fields. They ask FingerDataHelper which device
 * IDs to queue, then ask it again in getRequest for each device's finger requests; the delete
 * factory also stamps a data type on each request. The fingerprint request factory accepts a
 * pending request on a valid tunnel. It sends finger data and, for ci 2, a finished request. In
 * every factory, the fields filled by the handle step are what getRequest uses, so that step must
 * run first.
 */
using MidaNo.RequestFactory;
using MidaNo.Message;
using MidaNo.Request;
using MidaNo.ControllerRequest.AccessDevice.FourG;
using System.Collections.Generic;
using NormeTec;
using ZenteRia.Model.RequestFactory;

namespace MidaNo.RequestFactory.Client
{
    public class FingerDataDeleteRequestFactory : DeleteRequestFactoryBase
    {
        public FingerDataDeleteRequestFactory(InputSqlNoInqueryMessage message)
            : base(message)
        {
        }

        /// <summary>
        /// wi and fi identify the fingerprint record; they also decide which devices are involved
        /// and what data is sent.
        /// </summary>
        private int wi;
        /// <summary>
        /// Byte range only: a fi of "300" or "-1" fails to parse and becomes 0.
        /// </summary>
        private byte fi;
        /// <summary>
        /// Used only by the delete factory, to tag every request the helper builds.
        /// </summary>
        private int dataType;
        private FingerDataHelper helper = new FingerDataHelper();

        public override string FactoryName
        {
            get
            {
                return "删除指纹数据";
            }
        }

        public override List<ControllerRequestBase> getRequest(DeviceBase device)
        {
            List<ControllerRequestBase> list = new List<ControllerRequestBase>();
            // The helper fills the list for this device from the same wi and fi that picked the
            // devices.
            helper.getFingerRequest(list, device, wi, fi);
            // The cast assumes the helper adds only FingerRequest items; any other type would
            // throw InvalidCastException.
            foreach (FingerRequest request in list)
            {
                // Set after the helper has built the requests, so it overrides whatever type they
                // were created with.
                request.FingerdataType = dataType;
            }
            return list;
        }

        protected override void handleDelete()
        {
            string infowi = getConditionValue("wi");
            string infofi = getConditionValue("fi");
            string infodataType = getConditionValue("dataType");
            // All three conditions must be present, or no device is queued; if only some parse,
            // the others stay 0 and the request goes ahead.
            if (!string.IsNullOrWhiteSpace(infowi) && !string.IsNullOrWhiteSpace(infofi) && !string.IsNullOrWhiteSpace(infodataType))
            {
                int.TryParse(infowi, out wi);
                byte.TryParse(infofi, out fi);
                int.TryParse(infodataType, out dataType);
                // The target devices come from the helper through wi and fi, not from a device ID
                // in the message.
                helper.getFingerRequestdevID(this.requestIDList, wi, fi);
            }
        }
    }
    public class FingerDataInsertRequestFactory : InsertRequestFactoryBase
    {
        public FingerDataInsertRequestFactory(InputSqlNoInqueryMessage message)
            : base(message)
        {
        }

        private int wi;
        private byte fi;
        private FingerDataHelper helper = new FingerDataHelper();
        public override string FactoryName
        {
            get
            {
                return "插入指纹数据";
            }
        }

        public override List<ControllerRequestBase> getRequest(DeviceBase device)
        {
            List<ControllerRequestBase> list = new List<ControllerRequestBase>();
            // Same request building as delete, but the data type is left as the helper sets it.
            helper.getFingerRequest(list, device, wi, fi);
            return list;
        }

        protected override string tableName
        {
            get { return "fingerdata"; }
        }

        /// <summary>
        /// Reads inserted values; without both wi and fi no device is queued.
        /// </summary>
        protected override void handleInsert()
        {
            string infowi = getParmsValue("wi");
            string infofi = getParmsValue("fi");
            if (!string.IsNullOrWhiteSpace(infowi) && !string.IsNullOrWhiteSpace(infofi))
            {
                // Parse failures give 0 and still go on to the device lookup, as in delete.
                int.TryParse(infowi, out wi);
                byte.TryParse(infofi, out fi);
                helper.getFingerRequestdevID(this.requestIDList, wi, fi);
            }
        }

        /// <summary>
        /// wi and fi are the columns read back in handleInsert.
        /// </summary>
        protected override void addTableItems()
        {
            tableItems.Add("wi");
            tableItems.Add("fi");
            tableItems.Add("fd");
        }
    }

    public class FingerDataUpdateRequestFactory : UpdateRequestFactoryBase
    {
        public FingerDataUpdateRequestFactory(InputSqlNoInqueryMessage message)
            : base(message)
        {
        }

        private int wi;
        private byte fi;
        private FingerDataHelper helper = new FingerDataHelper();
        public override string FactoryName
        {
            get
            {
                return "更新指纹数据";
            }
        }

        public override List<ControllerRequestBase> getRequest(DeviceBase device)
        {
            List<ControllerRequestBase> list = new List<ControllerRequestBase>();
            helper.getFingerRequest(list, device, wi, fi);
            return list;
        }

        /// <summary>
        /// Same device lookup as delete, but no data type is applied.
        /// </summary>
        protected override void handleUpdate()
        {
            // Read from the WHERE condition, as in delete, not from the new values.
            string infowi = getConditionValue("wi");
            string infofi = getConditionValue("fi");
           
            if (!string.IsNullOrWhiteSpace(infowi) && !string.IsNullOrWhiteSpace(infofi) )
            {
                int.TryParse(infowi, out wi);
                byte.TryParse(infofi, out fi);
                helper.getFingerRequestdevID(this.requestIDList, wi, fi);
            }
        }
    }
    public class FingerDataRequestFactoryHandle : RequestFactoryHandleBase
    {
        public FingerDataRequestFactoryHandle(SqlType type)
            : base(type)
        {
        }
        public override RequestFactoryBase getRequestFactory(InputSqlNoInqueryMessage message)
        {
            switch (this.type)
            {
                case SqlType.Update:
                    return new FingerDataUpdateRequestFactory(message);

                case SqlType.Insert:
                    return new FingerDataInsertRequestFactory(message);

                case SqlType.Delete:
                    return new FingerDataDeleteRequestFactory(message);

            }
            // Any SQL type other than update, insert or delete yields null.
            return null;


        }
    }

    public class FingerRequestdUpdateRequestFactory : UpdateRequestFactoryBase
    {
        public FingerRequestdUpdateRequestFactory(InputSqlNoInqueryMessage message)
            : base(message)
        {
        }
        /// <summary>
        /// tunnel comes from the ti condition and ci from the new values. Both are needed again in
        /// getRequest.
        /// </summary>
        private byte tunnel;
        private int devID;
        private byte ci;
        private FingerDataHelper helper = new FingerDataHelper();


        public override string FactoryName
        {
            get
            {
                return "指纹请求";
            }
        }


        protected override void handleUpdate()
        {
            devID = getDeviceID();
            string info = getParmsValue("ci");
            // 255 marks a pending request; any other ack is ignored.
            string hackinfo = getParmsValue("ack");//如果是255表示请求
            string tunnelinfo0 = getConditionValue("ti");
            if (devID > 0 && !string.IsNullOrEmpty(info) && !string.IsNullOrEmpty(tunnelinfo0) && !string.IsNullOrEmpty(hackinfo))
            {
                byte ack = 0;
                // A parse failure here gives 0, which the range check below rejects.
                byte.TryParse(info, out ci);
                byte.TryParse(hackinfo, out ack);
                byte.TryParse(tunnelinfo0, out tunnel);
                // Accepted only for tunnels 1 to 5 and ci 1 or 2. Example: ti=6 or ci=3 queues
                // nothing.
                if (ack == 255 && tunnel > 0 && tunnel < 6 && ci > 0 && ci < 3)
                {
                    this.requestIDList.Add(devID);
                }

            }
        }

        public override List<ControllerRequestBase> getRequest(DeviceBase device)
        {
            List<ControllerRequestBase> list = new List<ControllerRequestBase>();
            // Finger requests are built for the device alone; tunnel is used only in the finished
            // request.
            helper.getFingerRequest(list,device);
            // Only ci 2 ends the request on that tunnel; ci 1 sends finger data without finishing
            // it.
            if (ci == 2)
            {
                list.Add(new FingerRequestFinishedRequest(device, tunnel));
            }
            return list;
        }
    }

    public class FingerRequestRequestFactoryHandle : RequestFactoryHandleBase
    {
        public FingerRequestRequestFactoryHandle(SqlType type)
            : base(type)
        {
        }
        public override RequestFactoryBase getRequestFactory(InputSqlNoInqueryMessage message)
        {
            switch (this.type)
            {
                case SqlType.Update:
                    return new FingerRequestdUpdateRequestFactory(message);
            }
            // Only updates of the fingerprint request row produce a factory.
            return null;


        }
    }
}
