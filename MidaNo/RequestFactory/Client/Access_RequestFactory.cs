/*
 * Handles updates to the controller request table. handleUpdate accepts only a row whose ack is
 * 255. It stores the ri value as the request type in a field, queues the device, and sets the row
 * to ack=254 with result1=0 in the database. getRequest then maps that type to an ordered list of
 * device requests, ending in a finished request. For a data download on a newer device, the
 * returned list holds only a clear command. The rest is queued straight onto the device from a
 * pool thread after fixed delays.
 */
using MidaNo.RequestFactory;
using MidaNo.Message;
using MidaNo.Request;
using MidaNo.ControllerRequest.AccessDevice.FourG;
using System.Collections.Generic;
using System.Linq;
using NormeTec;
using System.Data;
using System.Threading;
using ZenteRia.Model.RequestFactory;
namespace MidaNo.RequestFactory.Client
{
    public class Access_RequestRequestFactoryHandle : RequestFactoryHandleBase
    {
        public Access_RequestRequestFactoryHandle(SqlType type) : base(type)
        {
        }
        public override RequestFactoryBase getRequestFactory(InputSqlNoInqueryMessage message)
        {
            switch (this.type)
            {
                case SqlType.Update:
                    return new Access_RequestdUpdateRequestFactory(message);
            }
            // Only updates are handled; every other SQL type yields null.
            return null;
        }
    }
    public class Access_RequestdUpdateRequestFactory : UpdateRequestFactoryBase
    {
        /// <summary>
        /// Holds the request kind between handleUpdate and getRequest; it is written only when ack
        /// is 255.
        /// </summary>
        AccessRequestType type;
        public Access_RequestdUpdateRequestFactory(InputSqlNoInqueryMessage message)
            : base(message)
        {
        }

        public override string FactoryName
        {
            get
            {
                return "联网控制器请求";
            }
        }

        /// <summary>
        /// Only ack 255 marks a new request. ri picks the reply sequence; a value that fails to
        /// parse becomes 0.
        /// </summary>
        protected override void handleUpdate()
        {
            int devID= getDeviceID();
            string ri = getParmsValue("ri");
            string ack = getParmsValue("ack");
            if (devID > 0 && !string.IsNullOrEmpty(ri) && !string.IsNullOrEmpty(ack))
            {
                byte akc = 0;
                byte riType = 0;
                // Example: ack "255" parses to 255 and is accepted. "256" and "abc" fail to parse,
                // give 0, and queue nothing.
                byte.TryParse(ack, out akc);
                byte.TryParse(ri, out riType);
                if (akc == 255)
                {
                    // ri is cast straight to the enum; values that match no case in getRequest
                    // produce an empty list.
                    this.type = (AccessRequestType)riType;
                    // The device is queued before the row's ack is moved from 255 to 254 in the
                    // database.
                    this.requestIDList.Add(devID);
                    //请求状态更改
                    DataBaseRequestHandleCenter.Instance.localRequestOk(string.Format("update ACCESS_REQUEST set ack=254,result1=0 where di={0}",devID));

                }
            }
        }

        /// <summary>
        /// Runs on a pool thread so the caller is not blocked. The first delay gives the clear
        /// command time to finish before resending; the second separates settings from personnel
        /// data. The whole resend takes at least 90 seconds.
        /// </summary>
        private void copyGetRequest(DeviceBase device)
        {
            // The device is passed as the work item's state and cast back inside. Each call ties
            // up one pool thread for the whole 90-second sleep.
            ThreadPool.QueueUserWorkItem(delegate(object s)
            {
                Thread.Sleep(60*1000);
                DeviceBase dev = (DeviceBase)s;
                // Requests are added to the device directly rather than to a returned list, so
                // they follow whatever the device has already queued, including the clear command.
                dev.addRequest(new DownLoadTimeGroupRequest(dev));
                dev.addRequest(new UpdateAccessTunnelRequest(dev, TunnelType.JLM));
                dev.addRequest(new UpdateAccessTunnelRequest(dev, TunnelType.IDTunnel));
                dev.addRequest(new UpdateAccessTunnelRequest(dev, TunnelType.ICTunnel));
                dev.addRequest(new UpdateAccessTunnelRequest(dev, TunnelType.FingerTunnel));
                dev.addRequest(new CashOutputSettingRequest(dev));
                dev.addRequest(new SendAccessGroupRequest(dev));
                Thread.Sleep(30*1000);
                dev.addRequest(new SendAccessPriRequest(dev));
                dev.addRequest(new SendPriGroupRequest(dev));
                dev.addRequest(new SendNCardsRequest(dev));
                // Queries by the captured device, which is the same object as dev.
                DataTable tbNGroup = DataBaseRequestHandleCenter.Instance.localRequestDataTable(string.Format("select * from  NGROUP where di={0}  ",device.di)); 
                if (tbNGroup != null && tbNGroup.Rows.Count > 0)
                {
                    foreach (DataRow dr in tbNGroup.Rows)
                    {
                        // A gid that is null, empty or above 255 is skipped.
                        byte gid;
                        if (!byte.TryParse(dr["gid"].ToString(), out gid))
                            continue;
                        dev.addRequest(new SendNGroupRequest(dev, gid)); 
                    }
                } 
                // Passwords for the three tunnels are sent after the personnel and group data.
                dev.addRequest(new UpdatePasswordRequest(dev, TunnelType.ICTunnel));
                dev.addRequest(new UpdatePasswordRequest(dev, TunnelType.IDTunnel));
                dev.addRequest(new UpdatePasswordRequest(dev, TunnelType.FingerTunnel));
                // Finish is queued last, so the request only counts as done after every resend
                // item.
                dev.addRequest(new AccessRequestFinishedRequest(dev));
            }, device);


        }

        public override List<ControllerRequestBase> getRequest(DeviceBase device)
        {
            List<ControllerRequestBase> list = new List<ControllerRequestBase>();
            switch (type)
            {
                // Reads back from the device first, then resends time groups, rights and privilege
                // groups.
                case AccessRequestType.ReadingBack:
                    list.Add(new DownLoadTimeGroupRequest(device));
                    list.Add(new ReadingBackRequest(device));
                    list.Add(new SendAccessPriRequest(device));
                    list.Add(new  SendPriGroupRequest(device));
                    list.Add(new AccessRequestFinishedRequest(device));
                    break;
                case AccessRequestType.DownLoadTimeGroup:
                    list.Add(new  DownLoadTimeGroupRequest(device));
                    list.Add(new AccessRequestFinishedRequest(device));
                    break;
                case AccessRequestType.DownLoadData:
                    // Newer devices are cleared and then refilled later by the delayed sequence;
                    // only the clear goes into the returned list.
                    if (device.NewVersion)
                    {
                        list.Add(new ClearDeviceInfoRequest(device));
                        // This call returns at once, so getRequest completes with only the clear
                        // command while the refill is still pending.
                        copyGetRequest(device);
                    }
                    else
                    {

                        // Older devices receive the full set synchronously in the returned list,
                        // with the finished request last.
                        list.Add(new DownLoadTimeGroupRequest(device));
                        list.Add(new SendAccessPriRequest(device));
                        list.Add(new SendPriGroupRequest(device));
                        list.Add(new UpdateAccessFingerRequest(device));
                        list.Add(new UpdateAccessReaderRequest(device));
                        list.Add(new UpdateFingerPasswordRequest(device));
                        list.Add(new UpdateCardPasswordRequest(device));
                        list.Add(new AccessRequestFinishedRequest(device));
                    }
                    break;
                // CopyData sends the same list as DownLoadData on an older device, whatever the
                // device version.
                case AccessRequestType.CopyData:
                    list.Add(new DownLoadTimeGroupRequest(device));
                    list.Add(new SendAccessPriRequest(device));
                    list.Add(new SendPriGroupRequest(device));
                    list.Add(new UpdateAccessFingerRequest(device));
                    list.Add(new UpdateAccessReaderRequest(device));
                    list.Add(new UpdateFingerPasswordRequest(device));
                    list.Add(new UpdateCardPasswordRequest(device));
                    list.Add(new AccessRequestFinishedRequest(device));

                    break;
            }
            // Any request type without a case here returns an empty list.
            return list;
        }
    }
}
