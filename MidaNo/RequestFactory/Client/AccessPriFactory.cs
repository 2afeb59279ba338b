/*
 * Turns changes to the personal access rights table into controller requests. The handle picks an
 * update, insert or delete factory from the SQL type. That factory's handle step parses id and
 * idtype into its own fields and queues device IDs in requestIDList. getRequest then builds the
 * per-device list from those same fields, so it depends on the handle step having run first;
 * otherwise id and idtype are still 0. Deletes and inserts can also append finger data requests
 * through FingerDataHelper when the id is above SysaniaServerInfo.FingerID.
 */
using MidaNo.RequestFactory;
using MidaNo.Message;
using MidaNo.Request;
using MidaNo.ControllerRequest.AccessDevice.FourG;
using System.Collections.Generic;
using ZenteRia.Model.RequestFactory;

namespace MidaNo.RequestFactory.Client
{
    public class AccessPriRequestFactoryHandle : RequestFactoryHandleBase
    {
        public AccessPriRequestFactoryHandle(SqlType type)
            : base(type)
        {
        }
        public override RequestFactoryBase getRequestFactory(InputSqlNoInqueryMessage message)
        {
            switch (this.type)
            {
                case SqlType.Update:
                    return new AccessPriUpdateRequestFactory(message);

                case SqlType.Insert:
                    return new AccessPriInsertRequestFactory(message);

                case SqlType.Delete:
                    return new AccessPriDeleteRequestFactory(message);

            }
            // Any SQL type other than update, insert or delete gets no factory, and the caller
            // receives null.
            return null;


        }
    }
    public class AccessPriDeleteRequestFactory : DeleteRequestFactoryBase
    {
        public AccessPriDeleteRequestFactory(InputSqlNoInqueryMessage message)
            : base(message)
        {
        }


        /// <summary>
        /// Each factory handles one message, so these fields carry the parsed values from handle*
        /// to getRequest.
        /// </summary>
        private long id;
        /// <summary>
        /// Device ID taken from the message; it is queued only when positive and, for delete, only
        /// when a valid id was also parsed.
        /// </summary>
        private int devID;
        private int idtype;
        private FingerDataHelper helper = new FingerDataHelper();

        public override string FactoryName
        {
            get
            {
                return "删除个人权限";
            }
        }

        /// <summary>
        /// A positive id deletes just that person; otherwise the whole rights list is resent. Group
        /// rights are always resent afterwards.
        /// </summary>
        public override List<ControllerRequestBase> getRequest(DeviceBase device)
        {
            List<ControllerRequestBase> list = new List<ControllerRequestBase>();

            if (id > 0)
            {
                // idtype is passed as parsed. It is 0 when the idtype condition was missing or not
                // a number.
                list.Add(new DeleteAccessPriRequest(device,id,idtype));
            }
            else
            {
                list.Add(new SendAccessPriRequest(device));
            }

            list.Add(new SendPriGroupRequest(device));
            // IDs above SysaniaServerInfo.FingerID also get finger data requests.
            if (id > SysaniaServerInfo.FingerID)
            {
                // The helper appends to the same list, so finger requests go out after the rights
                // and group requests.
                helper.getFingerRequest(list, device);
            }
            return list;
        }

        protected override void handleDelete()
        {

            devID = getDeviceID();
            if (devID > 0)
            {

                string info = getConditionValue("id");
                if (!string.IsNullOrWhiteSpace(info))
                {
                    // A failed TryParse sets id to 0. That leaves the device unqueued below, so
                    // "abc" and a missing id behave the same.
                    long.TryParse(info, out id);
                }
                string infoidtype = getConditionValue("idtype");
                if (!string.IsNullOrWhiteSpace(infoidtype))
                {
                    int.TryParse(infoidtype, out idtype);
                }
                // Unlike the update factory, a delete with no valid id queues no device, so the
                // full-resend branch in getRequest is never used from here.
                if (id > 0)
                {
                    // This is the only place the delete factory queues a device. A devID of 0 or
                    // less therefore sends nothing at all.
                    this.requestIDList.Add(devID);
                }

            }
        }
    }

    public class AccessPriUpdateRequestFactory : UpdateRequestFactoryBase
    {
        public AccessPriUpdateRequestFactory(InputSqlNoInqueryMessage message)
            : base(message)
        {
        }

        private long id;
        private int devID;
        private int idtype;
        private FingerDataHelper helper = new FingerDataHelper();

        public override string FactoryName
        {
            get
            {
                return "更新个人权限";
            }
        }

        public override List<ControllerRequestBase> getRequest(DeviceBase device)
        {
            List<ControllerRequestBase> list = new List<ControllerRequestBase>();
            // Example: id=57 sends one targeted update. id=0 (missing or unparseable) resends the
            // whole rights list instead, and with bAllController set that happens on every
            // controller.
            if (id > 0)
            {
                list.Add( new UpdateAccessPriRequest(device, id, idtype));
            }
            else
            {
                list.Add(new SendAccessPriRequest(device));
            }
            return list;
        }

        /// <summary>
        /// With no device ID the change goes to every controller, not to none.
        /// </summary>
        protected override void handleUpdate()
        {
            devID = getDeviceID();
            string info = getConditionValue("id");
            if (!string.IsNullOrWhiteSpace(info))
            {
                // Unlike delete, a parse failure here does not stop the request; id stays 0 and
                // getRequest falls back to a full resend.
                long.TryParse(info, out id);
            }
            string infoidtype = getConditionValue("idtype");
            if (!string.IsNullOrWhiteSpace(infoidtype))
            {
                int.TryParse(infoidtype, out idtype);
            }

            // The device is queued whatever id is, so an update is sent for any id, including 0.
            if (devID > 0)
            {
                this.requestIDList.Add(devID);
            }
            else
            {
                this.bAllController = true;
            }
        }
    }

    public class AccessPriInsertRequestFactory : InsertRequestFactoryBase
    {
        public AccessPriInsertRequestFactory(InputSqlNoInqueryMessage message)
            : base(message)
        {
        }
        private long id;
        private int devID;
        private int idtype;
        private FingerDataHelper helper = new FingerDataHelper();

        
        public override string FactoryName
        {
            get
            {
                return "插入个人权限";
            }
        }

        public override List<ControllerRequestBase> getRequest(DeviceBase device)
        {
            List<ControllerRequestBase> list = new List<ControllerRequestBase>();

            // Finger data requests go ahead of the rights insert for IDs above FingerID.
            if (id > SysaniaServerInfo.FingerID)
            {
                helper.getFingerRequest(list, device);
            }
                // The insert request is added whatever id is, after any finger requests. Only
                // devices queued in handleInsert reach this point.
                list.Add(new InsertAccessPriRequest(device, id, idtype));

            return list;
        }

        protected override string tableName
        {
            get { return "accesspri"; }
        }

        /// <summary>
        /// Reads the inserted values (getParmsValue), whereas update and delete read the WHERE
        /// condition.
        /// </summary>
        protected override void handleInsert()
        {
            devID = getDeviceID();
            if (devID > 0)
            {
                // These values come from the inserted row, not a WHERE condition. Parse failures
                // leave idtype or id at 0.
                string info = getParmsValue("idtype");
                if (!string.IsNullOrWhiteSpace(info))
                {
                    int.TryParse(info, out idtype);
                }
                string info1 = getParmsValue("id");
                if (!string.IsNullOrWhiteSpace(info1))
                {
                    long.TryParse(info1, out id);
                    
                }
                // Example: di=4, id=0 queues nothing, while di=4, id=120 queues device 4.
                if(id>0)
                {
                    this.requestIDList.Add(devID);
                }
            }
        }


        /// <summary>
        /// The id and idtype columns that handleInsert reads are among these names.
        /// </summary>
        protected override void addTableItems()
        {
            tableItems.Add("di");
            tableItems.Add("id");
            tableItems.Add("psw");
            tableItems.Add("ut");
            tableItems.Add("ti");
            tableItems.Add("lst");
            tableItems.Add("rt1");
            tableItems.Add("rt2");
            tableItems.Add("rt3");
            tableItems.Add("rt4");
            tableItems.Add("rt5");
            tableItems.Add("combotype");
            tableItems.Add("idtype");
        }
    }
}
