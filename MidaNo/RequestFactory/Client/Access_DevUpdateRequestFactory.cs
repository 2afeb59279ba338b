/*
 * Turns a client update command for an access controller into controller requests. handleUpdate
 * reads the device id from the di condition and sets three flags from which parameter keys are
 * present. getRequest then builds the request list from those flags and the device type, so
 * handleUpdate must run first. An access update yields a single access-valid request, and any
 * other update also regenerates the region tree message.
 */
using System.Collections.Generic;
using MidaNo.Message;
using MidaNo.ControllerRequest.AccessDevice;
using MidaNo.Request;
using SysaniaCommon.EntityFactory;

namespace MidaNo.RequestFactory.Client
{
    public class Access_DevUpdateRequestFactory : UpdateRequestFactoryBase
    {
        /// <summary>
        /// 更新指纹参数
        /// </summary>
        private bool bFinger = false;
        /// <summary>
        /// 更新读卡参数
        /// </summary>
        private bool bCard = false;
        /// <summary>
        /// Set when the access key is present. It overrides bFinger and bCard in getRequest, which
        /// then ignores both.
        /// </summary>
        private bool bAccess = false;
        FingerDataHelper helper = new FingerDataHelper();
        public Access_DevUpdateRequestFactory(InputSqlNoInqueryMessage message)
            : base(message)
        { }

        public override string FactoryName
        {
            get { return "更新联网控制器"; }
        }

        protected override void handleUpdate()
        {
            // A missing di gives -1 and an unparsable one gives 0, so neither queues a device and
            // every flag stays false.
            int id = getDeviceID();
            if (id > 0)
            {
                requestIDList.Add(id);
                // Any of r1 to r5 marks a reader update. Only the presence of the key matters, not
                // its value.
                if (haveParm("r1") || haveParm("r2") || haveParm("r3") || haveParm("r4") || haveParm("r5"))
                {
                    bCard = true;
                }
                // Either f1 to f5 or ic1 to ic5 marks a finger update.
                if (haveParm("f1") || haveParm("f2") || haveParm("f3") || haveParm("f4") || haveParm("f5")||haveParm("ic1")||haveParm("ic2")||haveParm("ic3")||haveParm("ic4")||haveParm("ic5"))
                {
                    bFinger = true;
                }
                if (haveParm("access"))
                {
                    bAccess = true;
                }
            }

            // The region tree message is generated for every command except an access update,
            // including when di was missing.
            if (!bAccess)
            {
                generatRegionTreeMessage();
            }
        }

        public override List<ControllerRequestBase> getRequest(DeviceBase device)
        {
            List<ControllerRequestBase> requestList = new List<ControllerRequestBase>();
            if (bAccess)  // update access
            {
                requestList.Add(new FourGSendAccessValidRequest(device));
               
            }
            else
            {
                // 4G devices get the four tunnel updates and the cash output setting regardless of
                // bFinger and bCard.
                if (device is FourGAccessDevice) //4G card setting
                {
                    requestList.Add(new UpdateAccessTunnelRequest(device, TunnelType.JLM));
                    requestList.Add(new UpdateAccessTunnelRequest(device, TunnelType.IDTunnel));
                    requestList.Add(new UpdateAccessTunnelRequest(device, TunnelType.ICTunnel));
                    requestList.Add(new UpdateAccessTunnelRequest(device, TunnelType.FingerTunnel));
                    requestList.Add(new CashOutputSettingRequest(device));
                }
                else
                {
                    if (bFinger)  // update finger
                    {
                        requestList.Add(new UpdateAccessFingerRequest(device));
                    }
                    if (bCard)  // update card
                    {
                        requestList.Add(new UpdateAccessReaderRequest(device));
                    }
                }
              
                // The helper appends its finger requests to the same list for both device kinds,
                // after the requests added above.
                helper.getFingerRequest(requestList, device);
            }
            return requestList;
        }
    }
}
