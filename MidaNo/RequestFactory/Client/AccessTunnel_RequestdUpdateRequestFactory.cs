/*
 * Turns an update of a controller-tunnel request row into work for one access device. handleUpdate
 * runs first. It reads the device id, the "ri" and "ack" values and the "tunnel" condition. It
 * acts only when ack is 255: it stores the request type and tunnel, and marks the row as taken.
 * getRequest then uses those two fields.
 */
using MidaNo.Message;
using MidaNo.Request;
using NormeTec;
using System;
using System.Collections.Generic;

namespace MidaNo.RequestFactory.Client
{
    public class AccessTunnel_RequestdUpdateRequestFactory : UpdateRequestFactoryBase
    {
        /// <summary>
        /// Set by handleUpdate and read by getRequest, so getRequest only sees a value after an
        /// accepted update.
        /// </summary>
        AccessTunnelRequestType type;
        byte tunnel;
        public AccessTunnel_RequestdUpdateRequestFactory(InputSqlNoInqueryMessage message) : base(message) { }
        public override string FactoryName
        {
            get { return "联网控制器通道请求"; }
        }
        protected override void handleUpdate()
        {
            int di = getDeviceID();
            String hand_file = getParmsValue("ri");
            String hand_ack = getConditionValue("tunnel");
            string ack = getParmsValue("ack");
            if (di > 0 && !String.IsNullOrEmpty(hand_file) && !String.IsNullOrEmpty(ack))
            {
                byte ackResult = 0;
                byte rr = 0;
                // Each TryParse leaves 0 when its text is not a byte. For example, "300" or "abc"
                // gives 0.
                byte.TryParse(ack, out ackResult);
                byte.TryParse(hand_file, out rr);
                byte.TryParse(hand_ack, out tunnel);
                // With ack "255" the device is queued. Any other ack, for example "254", leaves
                // requestIDList empty.
                if(ackResult == 0xFF)
                {
                    type = (AccessTunnelRequestType)rr;
                    requestIDList.Add(di);
                    // Writes ack=254 and result1=0 for this di and tunnel, so the same row does
                    // not match the 255 test again.
                    DataBaseRequestHandleCenter.Instance.localRequestOk(string.Format("update ACCESStunnel_REQUEST set ack=254,result1=0 where di={0} and tunnel={1}",di,tunnel), null);
                }
            }
        }
        /// <summary>
        /// Acts only for RemoteRecordCard. The catch swallows any exception, for example a failed
        /// cast or a duplicate tunnel key, and the method returns null.
        /// </summary>
        public override List<ControllerRequestBase> getRequest(DeviceBase device)
        {
            if (type == AccessTunnelRequestType.RemoteRecordCard)
            {
                try
                {
                    if (device is FourGAccessDevice)
                    {
                        // Registers a RemoteRecordCardRequest under this tunnel only if that key
                        // is not already in eventRequestList.
                        if (!((AccessDevice)device).eventRequestList.ContainsKey(tunnel))
                        {
                            ((AccessDevice)device).eventRequestList.Add(tunnel, new RemoteRecordCardRequest(device) { Tunnel = tunnel });
                        }
                        // Tunnels 6 to 10 also return a FourGRemoteRecordCardRequest. Other
                        // tunnels only register the request and fall through to null.
                        if (tunnel >= 6 && tunnel <= 10)
                        {
                            return new List<ControllerRequestBase>() { new FourGRemoteRecordCardRequest(device) { Tunnel = tunnel } };
                        }
                    }
                    else
                    {
                        ((AccessDevice)device).eventRequestList.Add(tunnel, new RemoteRecordCardRequest(device) { Tunnel = tunnel });
                    }
                }
                catch
                {
                }
            }
            return null;
        }
    }
}
