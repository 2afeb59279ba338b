/*
 * Builds password update requests for an access controller. handleUpdate reads the device id and
 * the pt condition: a blank pt means all tunnels, and otherwise pt becomes one TunnelType.
 * getRequest then chooses per-tunnel requests for 4G devices, and finger or card password requests
 * for other devices.
 */
using System.Collections.Generic;
using MidaNo.ControllerRequest.AccessDevice;
using MidaNo.Message;
using MidaNo.Request;

namespace MidaNo.RequestFactory.Client
{
    public class Access_PasswordUpdateRequestFactory:UpdateRequestFactoryBase
    {
        /// <summary>
        /// True when pt is absent or blank, and it takes precedence over type in getRequest.
        /// </summary>
        private bool all = false;
        /// <summary>
        /// Read only when all is false. If di is missing, neither field is set, so getRequest takes
        /// the single-tunnel branch with type at its zero value.
        /// </summary>
        private TunnelType type;
        public Access_PasswordUpdateRequestFactory(InputSqlNoInqueryMessage message) : base(message)
        { }
        public override string FactoryName
        {
            get{return "密码更新";}
        }
        protected override void handleUpdate()
        {
            int id = getDeviceID();
            if (id > 0)
            {
                requestIDList.Add(id);
                string strPT = getConditionValue("pt");
                if (string.IsNullOrWhiteSpace(strPT))
                {
                    all = true;
                }
                else
                {
                    // int.Parse throws on a non-numeric pt, unlike the TryParse used for di.
                    int pt = int.Parse(strPT);
                    // pt is offset by one against the enum, so pt 0 gives (TunnelType)1 and pt 2
                    // gives (TunnelType)3.
                    type = (TunnelType)(pt + 1);
                }
            }
        }
        public override List<ControllerRequestBase> getRequest(DeviceBase device)
        {
            List<ControllerRequestBase> requestList = new List<ControllerRequestBase>();
            if (all)
            {
                if (device is FourGAccessDevice)
                {
                    requestList.Add(new UpdatePasswordRequest(device,TunnelType.ICTunnel));
                    requestList.Add(new UpdatePasswordRequest(device,TunnelType.IDTunnel));
                    requestList.Add(new UpdatePasswordRequest(device,TunnelType.FingerTunnel));
                }
                else
                {
                    requestList.Add(new UpdateFingerPasswordRequest(device));
                    requestList.Add(new UpdateCardPasswordRequest(device));
                }
            }
            else
            {
                if (device is FourGAccessDevice)
                {
                    requestList.Add(new UpdatePasswordRequest(device,type));
                }
                else
                {
                    // Non-4G devices handle only IDTunnel and FingerTunnel here. Any other type,
                    // such as ICTunnel, leaves the list empty.
                    switch (type)
                    {
                        case TunnelType.IDTunnel:
                            requestList.Add(new UpdateCardPasswordRequest(device));
                            break;
                        case TunnelType.FingerTunnel:
                            requestList.Add(new UpdateFingerPasswordRequest(device));
                            break;
                    }
                }
            }
            return requestList;
        }
    }
}
