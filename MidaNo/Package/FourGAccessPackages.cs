/*
 * Handles event, link and register packages from FourGAccessDevice controllers. The event package
 * logs each event and settles a pending remote card-record request. It then validates the event's
 * channel against the device's FourGDoors table and updates centre-verification group state. Only
 * events that stay valid go to handleEvent_Report. The link package hands the raw buffer to the
 * device, which returns the reply length. The register package queues a time-group download, a
 * read-back and a finish request, in that order.
 */
using MidaNo.Request;
using MidaNo.RequestFactory.PackageRequestFactory;
using System.Collections.Generic;
using System.Linq;
using SysaniaCommon;
using System.Data;

namespace MidaNo.Package
{
    public class FourGAccessEventPackage : AccessEventPackage
    {
        public FourGAccessEventPackage(byte[] buffer) : base(buffer) { }
        public FourGAccessDevice fourGAcess { get { return accessDevice as FourGAccessDevice; } }
        /// <summary>
        /// Returns whether the event may be reported, and may rewrite evt.Owner. Events 0x20-0x2C
        /// defer to jlmEnable. For owners 5-10 whose FourGDoors entry at Owner + 4 is 1, the owner
        /// is shifted by 5: owner 6 checks index 10 and becomes 11.
        /// </summary>
        protected bool validTunnel(ref DEVICE_EVENT evt, ref bool specialEventNum)
        {
            if (evt.Owner > 0)
            {
                if (evt.EventType >= 0x20 && evt.EventType <= 0x2C)
                {
                    return fourGAcess.jlmEnable(evt.Owner);
                }
                if (evt.LockS >= 0)
                {
                    if (evt.Owner >= 5 && evt.Owner <= 10 && fourGAcess.FourGDoors[evt.Owner - 1 + 5] == 1)
                    {
                        evt.Owner = (short)(evt.Owner + 5);
                        return true;
                    }
                    // With LockS set and no shift, only door 5's validity decides. A valid door
                    // falls through to true.
                    if (!accessDevice.ValidDevDoorNo(5)) { return false; }
                }
                else if (evt.LockA >= 0)
                {
                    // Owner 11 with LockB of -1, where FourGDoors[14] or [9] equals 0x0F, goes
                    // through checkICSmart. Its specialEventNum result becomes the return value.
                    if (evt.Owner == 11 && evt.LockB == -1)
                    {
                        if (fourGAcess.FourGDoors[14] == 0x0F || fourGAcess.FourGDoors[9] == 0x0F)
                        {
                            checkICSmart(ref evt, ref specialEventNum);
                            return specialEventNum;
                        }
                    }
                    if (!accessDevice.ValidDevDoorNo((byte)evt.Owner)) { return false; }
                }
                else
                {
                    if (evt.Owner >= 5 && evt.Owner <= 10 && fourGAcess.FourGDoors[evt.Owner - 1 + 5] == 1)
                    {
                        evt.Owner = (short)(evt.Owner + 5);
                        return true;
                    }
                    // Otherwise the channel is valid when its FourGDoors entry at Owner - 1 is
                    // positive. event_Report only calls this for 0 < Owner < FourGDoors.Length.
                    return fourGAcess.FourGDoors[evt.Owner - 1] > 0;
                }
            }
            return true;
        }

        /// <summary>
        /// The steps run in order, and each may change validTunnelEvent or specialEventNum. Only
        /// the final validTunnelEvent decides whether handleEvent_Report runs.
        /// </summary>
        protected override void event_Report(DEVICE_EVENT evt, bool specialEventNum = false)
        {
            bool validTunnelEvent = true;
            Logger.Debug("四代联网控制器事件号：" + evt.EventType.ToString("X") + ":" + evt.Owner + ":" + evt.LockA + ":" + evt.DInput + ":" + evt.CardNum);
            // A card event on a channel waiting on a RemoteRecordCardRequest removes that request.
            // If a request row with ack 254 and ri 1 exists, the card number is saved as result1
            // with ack 0. The method then returns, so the event is not reported.
            if (evt.CardNum > 0 && accessDevice.getEventRequestByTunnel(evt.Owner) is RemoteRecordCardRequest)
            {
                accessDevice.eventRequestList.Remove(evt.Owner);
                DataTable requestList = localDataBase.localRequestDataTable(string.Format("select * from Accesstunnel_request where di={0} and ri={1}   and ack={2} and tunnel={3}", currentDevice.di, 1, 254, evt.Owner));
                if (requestList != null && requestList.Rows.Count > 0)
                {
                    localDataBase.localRequestOk(string.Format("update Accesstunnel_request set ack={2},result1={3} where di={0} and ri={1} and tunnel ={4}", currentDevice.di, 1, 0, evt.CardNum, evt.Owner));
                    return;
                }
            }
            if (evt.Owner > 0 && evt.Owner < fourGAcess.FourGDoors.Length)
            {
                validTunnelEvent = validTunnel(ref evt, ref specialEventNum);
            }
            // For event 0x1C with a negative owner, or events 0xE2-0xE5, the event becomes special
            // when haveDoors(1) is false.
            if ((evt.Owner < 0 && evt.EventType == 0x1C) || (evt.EventType >= 0xE2 && evt.EventType <= 0xE5))
            {
                if (!fourGAcess.haveDoors(1)) { specialEventNum = true; }
            }
            // For owners above 5, events 0x71-0x75 answer the StartRecordFinger request. 0x71
            // reports success; 0x72-0x75 report an internal communication failure.
            if (evt.Owner > 5 && evt.EventType > 0x70 && evt.EventType < 0x76)
            {
                AckType ret = AckType.操作成功;
                if (evt.EventType > 0x71) { ret = AckType.内部通讯失败; };
                ECho_FingerRequest(evt.Owner, (int)ret, FingerControlType.StartRecordFinger);
            }
            if (evt.EventType == 0xFF)
            {
                updateMainwareVersion(evt.Owner);
            }
            // Card events change the owner's centre info. 0x77, 0x84, 0x86 and 0x87 clear it, and
            // 0x81 adds the card. 0x8D adds the card and then runs checkCenterVerify, which here
            // returns false, so that event is not reported.
            if (evt.CardNum > 0 && evt.Owner > 0)
            {
                if (evt.EventType == 0x77 || evt.EventType == 0x84 || evt.EventType == 0x86 || evt.EventType == 0x87)
                {
                    fourGAcess.groups.clearCenterInfo(evt.Owner);
                }
                else if (evt.EventType == 0x81)
                {
                    fourGAcess.groups.addCenterInfo(evt.Owner, evt.CardNum);
                }
                else if (evt.EventType == 0x8D)
                {
                    fourGAcess.groups.addCenterInfo(evt.Owner, evt.CardNum);
                    validTunnelEvent = checkCenterVerify(ref evt);
                }
            }
            if (validTunnelEvent) { handleEvent_Report(evt, specialEventNum); }

        }
        /// <summary>
        /// Queues a centre verification for the event's card and always returns false, which
        /// suppresses the normal report.
        /// </summary>
        protected override bool checkCenterVerify(ref DEVICE_EVENT evt)
        {
            addCenterVerify(evt, evt.CardNum, true, false);
            return false;
        }
    }

    public class FourGAccessLinkPackage : AccessLinkPackage
    {
        public FourGAccessLinkPackage(byte[] buffer) : base(buffer) { }
        protected override void handlePackage()
        {
            // The device parses the link buffer itself, and its return value becomes the length
            // sent back.
            base.sendBackLength = (currentDevice as FourGAccessDevice).handleFourGRequest(buffer);
        }
    }

    public class FourGRegisterPackage : AccessRegisterPackage
    {
        public FourGRegisterPackage(byte[] buffer, bool checkManufacturerCode) : base(buffer, checkManufacturerCode) { }
        public FourGAccessDevice fourG { get { return currentDevice as FourGAccessDevice; } }
        /// <summary>
        /// Only a FourGAccessDevice gets these requests; other devices queue nothing. The read-back
        /// is marked as needing no answer.
        /// </summary>
        protected override void addNewRequest()
        {
            if (fourG != null)
            {

                fourG.addRequestNotHandle(new DownLoadTimeGroupRequest(currentDevice));
                ReadingBackRequest readingBackRequest = new ReadingBackRequest(currentDevice);
                readingBackRequest.NeedAnswerRequest = false;
                fourG.addRequestNotHandle(readingBackRequest);
                fourG.addRequestNotHandle(new AccessRequestFinishedRequest(currentDevice));
            }
        }
    }
}
