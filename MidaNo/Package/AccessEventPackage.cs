/*
 * Handles event packets from access-control devices. event_Command routes command echoes by owner
 * code, either to remote-control handling or to ECho_FingerRequest. event_Report filters reported
 * events and passes the ones that survive to handleEvent_Report. Fingerprint echoes are matched to
 * pending rows in t_fingerRequest by device, by tunnel minus 5 and by command code, then closed
 * with the device's result and turned into success or failure events. Attendance swipes are
 * checked against the accesspri and groups tables, and a swipe that needs center confirmation is
 * held back while addCenterVerify queues a delayed-card request.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Linq;
using System.Text;
using SysaniaCommon;
using System.Data;

using MidaNo.Request;
using MidaNo.RequestFactory.PackageRequestFactory;
using ZenteRia.Model.Event;

namespace MidaNo.Package
{
    public class AccessEventPackage : EventPackage
    {
        public AccessEventPackage(Byte[] buffer) : base(buffer) { }

        /// <summary>
        /// Null when the current device is not an AccessDevice; the members below dereference it
        /// without a check.
        /// </summary>
        protected AccessDevice accessDevice { get { return currentDevice as AccessDevice; } }

        /// <summary>
        /// Finger command echoes pass DInput as the tunnel and EventType as the result code to
        /// ECho_FingerRequest; owners not listed in the switch are ignored.
        /// </summary>
        protected override void event_Command(DEVICE_EVENT evt)
        {
            Logger.Debug(string.Format("owner=0x{0},evttype={1}", evt.Owner.ToString("X"), evt.EventType));
            switch (evt.Owner)
            {
                //远程接受报警清除确认
                case 1:
                case 192:
                    handleRemoteControl(evt);
                    break;
                //获取指纹
                case 113:
                    // Owner 113 only triggers a record-finger echo for event types 6 and 3; other
                    // types are dropped.
                    if (evt.EventType == 6 || evt.EventType == 3)
                    {
                        ECho_FingerRequest(evt.DInput, evt.EventType, FingerControlType.StartRecordFinger);
                    }
                    break;
                // Owners 112 and 114 to 117 each map to one finger command, and the event type is
                // passed through unchanged as the result.
                case 112:
                    ECho_FingerRequest(evt.DInput, evt.EventType, FingerControlType.GetTotal);
                    break;
                case 114:
                    ECho_FingerRequest(evt.DInput, evt.EventType, FingerControlType.ClearFingerData);
                    break;
                case 115:
                    ECho_FingerRequest(evt.DInput, evt.EventType, FingerControlType.FingerDataIsExist);
                    break;
                case 116:
                    ECho_FingerRequest(evt.DInput, evt.EventType, FingerControlType.DeleteFingerData);
                    break;
                case 117:
                    ECho_FingerRequest(evt.DInput, evt.EventType, FingerControlType.DownloadFinger);
                    break;
            }
        }



        #region 指纹

        /// <summary>
        /// Closes the pending fingerprint request for one tunnel with the device's result code.
        /// Rows store the tunnel minus 5, so tunnel 6 matches ti=1.
        /// </summary>
        protected void ECho_FingerRequest(Int16 tunnel, Int32 result, FingerControlType type)
        {
            const String LogMessage = "指纹请求：{0},通道：{1}，结果：{2},请求序列：{3}";
            Logger.Debug(String.Format("{0}:result={1},tunnel={2}",EnumToString.GetName(type),result,tunnel));
            FingerRequest request = null;
            
            if (currentDevice is FourGAccessDevice)
            {
               // request stays null on devices other than FourGAccessDevice, which skips the retry
               // block at the end.
               request = accessDevice.getCurrentFingerRequest();
            }
            // Result 6 only marks the finger unit offline in fingerrequest and returns before any
            // request row is looked up or closed.
            if (result == 6)
            {
                localDataBase.localRequestOk(string.Format("update fingerrequest set onl=0 where di={0} and ti={1}", currentDevice.di, tunnel - 5), null);
                return;
            }


            // Only rows still at ack 254 match, and ci must equal the command's byte value, so an
            // echo for an already-closed request finds nothing and is logged as an error below.
            var requestData = localDataBase.localRequestDataTable(
                String.Format("select * from t_fingerRequest where ack=254 and ci={2} and ti={0} and di={1}  "
                , tunnel - 5, currentDevice.di, (Byte)type)
            );

            if (requestData != null && requestData.Rows.Count > 0)
            {

                // If several rows are pending, only the first one is used.
                Int32 ri = Int32.Parse(requestData.Rows[0]["ri"].ToString());
                Int64 ID = -1;
                Int32 wi = Int32.Parse(requestData.Rows[0]["wi"].ToString());
                // ID stays -1 when wi is not positive; otherwise it is offset by
                // SysaniaServerInfo.FingerID, e.g. wi 12 gives FingerID + 12.
                if (wi > 0)
                {
                    ID = SysaniaServerInfo.FingerID + wi;
                }
                // Any result above ACK_OK counts as failure, but no failure event is raised here
                // for FourGAccessDevice. StartRecordFinger, GetTotal and FingerDataIsExist map to
                // None and raise no event either way.
                GenerateEventType result_type = GenerateEventType.None;
                //判断是否成功
                if (result > (Int32)SysaniaCommon.AckType.ACK_OK)
                {
                    // 除了4G设备的删除指纹的失败的情况，都是要产生事件
                    if (!(currentDevice is FourGAccessDevice))
                    {
                        result_type = getFaildEvent(type);
                    }
                }
                else
                {
                    result_type = getSuccessEvent(type);
                }
                if (result_type != GenerateEventType.None)
                {
                    this.generateEvent(result_type,tunnel,ID);
                }

                // The row takes the raw result as its ack, which moves it off 254 so it is not
                // matched again.
                localDataBase.localRequestOk(string.Format("update t_fingerRequest set ack={1} where ri={0}", ri, result), null);
 

                // A record-finger echo also copies the result into fingerrequest for the same
                // device and tunnel.
                if (type==FingerControlType.StartRecordFinger)
                    localDataBase.localRequestOk(string.Format("update fingerRequest set ack={1} where di={0} and ti={2}", currentDevice.di, result,tunnel - 5), null);


                Logger.Debug(string.Format(LogMessage, EnumToString.GetName(type),tunnel,result,ri));

                //重新请求下载指纹
                if (request != null)
                {
                    // Only download and delete are retried, and the test here is result != 0
                    // rather than the ACK_OK comparison above. While requestTimes is positive the
                    // request is reset and queued again; once it reaches zero, the failure event
                    // is raised instead.
                    if ((type == FingerControlType.DownloadFinger || type == FingerControlType.DeleteFingerData) && result != 0)
                    {
                        if (request.requestTimes > 0)
                        {
                            //根据下载指纹数据进行重试
                            request.resultFailedAndReset();
                            accessDevice.InsertFingerRequest(request);
                        }
                        else
                        {
                           
                            result_type = getFaildEvent(type);
                            if (result_type != GenerateEventType.None)
                                generateEvent(result_type, tunnel, ID);

                        }

                    }
                }
            }
            else
            {
                // Reached when no pending row matches; nothing is updated, no event is raised and
                // no retry is made.
                Logger.Error(String.Format("指纹请求：{0},通道：{1}，结果：{2},找不到对应的请求", EnumToString.GetName(type), tunnel, result));
            }
        }


        /// <summary>
        /// Only download, clear and delete map to success events; every other command gives None,
        /// so no event is raised.
        /// </summary>
        protected GenerateEventType getSuccessEvent(FingerControlType type)
        {
            switch (type)
            {
                case FingerControlType.DownloadFinger:
                    return GenerateEventType.DownloadFingerOK;
                case FingerControlType.ClearFingerData:
                    return GenerateEventType.ClearFingerDataOK;
                case FingerControlType.DeleteFingerData:
                    return GenerateEventType.DeleteFingerDataOK;
                default:
                    return GenerateEventType.None;
            }
        }

        /// <summary>
        /// Failure counterpart of getSuccessEvent, covering the same three commands.
        /// </summary>
        protected GenerateEventType getFaildEvent(FingerControlType type)
        {
            switch (type)
            {
                case FingerControlType.DownloadFinger:
                    return GenerateEventType.DownloadFingerFaild;
                case FingerControlType.DeleteFingerData:
                    return GenerateEventType.DeleteFingerDataFaild;
                case FingerControlType.ClearFingerData:
                    return GenerateEventType.ClearFingerDataFaild;
                default:
                    return GenerateEventType.None;
            }
        }
        #endregion

        /// <summary>
        /// 检查ICSMART
        /// </summary>
        /// <param name="evt"></param>
        /// <returns></returns>
        protected virtual Boolean checkICSmart(ref DEVICE_EVENT evt,ref Boolean specialEventNum)
        {
            // The shown body returns true in every case. Its only effect is setting
            // specialEventNum: true for the listed event types and false for all others.
            // event_Report passes that flag on to handleEvent_Report.
            specialEventNum = true;
            Boolean AvailableEvent = true;

            switch (evt.EventType)
            {
                //取消或者过期的
                //取消或者无指纹
                case 8:
                case 9:
                case 16:
                case 17:
                case 18:
                case 19:
                case 20:
                case 21:
                case 22:
                case 25:
                case 26:
                case 27:
                case 28:
                    specialEventNum = true;
                    break;
                default:
                    specialEventNum = false;
                    break;
            }

            return AvailableEvent;
        }

        /// <summary>
        /// 检验有效的门
        /// </summary>
        /// <param name="evt"></param>
        /// <param name="DoorNum"></param>
        /// <returns></returns>
        protected virtual Boolean validTunnel(DEVICE_EVENT evt,Int32 DoorNum)
        {
            // An owner of 0 or below is never rejected. For positive owners, a set LockS checks
            // door number 5 on the device, a set LockA checks the owner as a door number, and
            // otherwise the door number from getDoorNum decides.
            if (evt.Owner > 0)
            {
                #region 指纹机的不匹配的门
                if (evt.LockS >= 0)
                {
                    if (!accessDevice.ValidDevDoorNo(5))
                    {
                        return false;
                    }
             
                }               
                else if (evt.LockA >= 0)
                {
                    if (!accessDevice.ValidDevDoorNo((Byte)evt.Owner))
                    {
                        return false;
                    }
            
                }
                else
                {
                    #region 单双向门控制器上的常闭门常开
                    //常开常闭在单向门上是有效的，反向进出门的，针对老的消防，到分机号是14
                    if (DoorNum > 0)
                    {
                        // Event types 166 and 167 are rejected on door numbers 11 to 14.
                        if ((evt.EventType == 166 || evt.EventType == 167))
                        {
                            if (DoorNum >= 11 && DoorNum <= 14)
                            {
                                return false;
                            }
                        
                        }
                    }
                    #endregion

                    // A tunnel with no configured door (number 0 or below) rejects the event.
                    if (DoorNum <= 0)
                    {
                        return false;
                    }
                }
                #endregion
            }

            return true;
        }

        /// <summary>
        /// 事件上报
        /// </summary>
        /// <param name="evt"></param>
        protected override void event_Report(DEVICE_EVENT evt,Boolean specialEventNum=false)
        {
            // AvailableEvent decides at the end whether handleEvent_Report runs. The checks below
            // may overwrite it in order, so the attendance check can still veto an event that
            // passed the door checks.
            Boolean AvailableEvent = true;



            Logger.Debug(string.Concat("事件号：", evt.EventType.ToString("X"),":",evt.Owner,":",evt.LockA,":",evt.LockS));



            //远程开门判断实际刷卡的CARDNUM
            if (evt.CardNum > 0)
            {
                // A card event on a tunnel waiting for a RemoteRecordCardRequest drops that
                // request from eventRequestList first. If a new remote-open row exists, it is
                // closed with ACK_OK and the card number in result1, and the event is consumed
                // without being reported; otherwise processing continues.
                if (accessDevice.getEventRequestByTunnel(evt.Owner) is RemoteRecordCardRequest)
                {
                    accessDevice.eventRequestList.Remove(evt.Owner);
                    DataTable dt = localDataBase.localRequestDataTable(
                        string.Format("select * from Accesstunnel_request where di={0} and ri={1}   and ack={2} and tunnel={3}", currentDevice.di, (Byte)RequestCommand.RemoteOpenDoorRequest, (Int32)AckType.NEW_REQUEST, evt.Owner)
                        , null);
                    if (dt != null && dt.Rows.Count > 0)
                    {

                        localDataBase.localRequestOk(string.Format("update Accesstunnel_request set ack={2},result1={3} where di={0} and ri={1} and tunnel ={4}", currentDevice.di, (Byte)RequestCommand.RemoteOpenDoorRequest, (Int32)AckType.ACK_OK, evt.CardNum, evt.Owner), null);
                        return;
                    }
                }             
            }
            //判带指纹的门
            if ((accessDevice.Doors[0] == 15 || accessDevice.Doors[5] == 15) && evt.Owner == 1)
            {
                // Only owner 1 takes this branch, when Doors[0] or Doors[5] holds 15, and it skips
                // validTunnel. With Doors[5] at 15 the owner is rewritten to 6, so the checks
                // below see tunnel 6.
                AvailableEvent = checkICSmart(ref evt, ref specialEventNum);
                //单向带指纹的门
                if (accessDevice.Doors[5] == 15)
                {
                    evt.Owner = 6;
                }
            }
            //检验非法的门
            else if (evt.Owner > 0 && evt.Owner < 11)
            {
                // Owners 1 to 10 are checked against the device's door table; any other owner
                // passes unchecked.
                Int32 doorNum = accessDevice.getDoorNum(evt.Owner);
                AvailableEvent = validTunnel(evt, doorNum);
            }
            

            // Event types 113 to 117 on owners above 5 are handled as record-finger echoes: type
            // 113 reports ACK_OK, and types 114 to 117 report PACKEDATA.
            if (evt.Owner > 5 && evt.EventType > 112 && evt.EventType < 118)
            {
                AckType i = AckType.ACK_OK;
                if (evt.EventType > 113)
                {
                    i = AckType.PACKEDATA;
                }
                ECho_FingerRequest(evt.Owner, (Int32)i, FingerControlType.StartRecordFinger);
            }



            //更新固件版本
            if (evt.EventType == 255)
            {
                // Event 255 updates the stored firmware version for this owner, and the event is
                // still reported.
                updateMainwareVersion(evt.Owner);
            }


            //考勤的刷卡事件，延时上报到CMS
            if (evt.EventType == 134 && evt.CardNum > 0)
            {
                // checkCenterVerify returns false when it queued a center confirmation instead,
                // which suppresses the report.
                AvailableEvent = checkCenterVerify(ref evt);
            }

            if (AvailableEvent)
            {
                handleEvent_Report(evt, specialEventNum);
            }
        }

        /// <summary>
        /// 检验工作时间组,是否需要刷卡确认
        /// </summary>
        /// <param name="evt"></param>
        /// <returns></returns>
        protected virtual Boolean checkCenterVerify(ref DEVICE_EVENT evt)
        {
          
            // Returns true to report the swipe now and false when a confirmation was queued. Card
            // numbers above SysaniaServerInfo.FingerID are masked with 0xF0FFFFFFFF, which clears
            // bits 32 to 35 and every bit above 39. Owners above 5 look up accesspri rows with
            // idtype > 0, and all other owners idtype = 0.
            Boolean result = true;

            Int64 cardID = evt.CardNum > SysaniaServerInfo.FingerID ? (evt.CardNum & 0xF0FFFFFFFF) : evt.CardNum;
            String clause = "=0";
         
            if (evt.Owner > 5)
            {
                clause = ">0";
            }
            //先判断权限设置的间隔开门状态
            DataTable dtAccessPri = localDataBase.localRequestDataTable(String.Format(
                "select * from accesspri where id={0} and lst=0 and di={1} and idtype{2} ",cardID,currentDevice.di,clause),null);
            // With no matching accesspri row, or an owner outside 1 to 10, the swipe is reported
            // unchanged.
            if (dtAccessPri != null && dtAccessPri.Rows.Count > 0 && evt.Owner > 0 && evt.Owner<11)
            {
                // Owners fold onto rt columns 1 to 5: owner 7 gives 2, and owners 5 and 10 both
                // give 5.
                Int32 groupCount =  (Byte)evt.Owner % 5;
                if (groupCount == 0) { groupCount = 5; }

                Int32 priSet = -1;
                String idtype = dtAccessPri.Rows[0]["idtype"].ToString();
                //如果是组合卡，判断匹配度，确认是否要上报
                DataTable dtGroups = localDataBase.localRequestDataTable(String.Format(
                    "select * from groups where mi in " +
                    "(select groups.mi from groups join PRIGROUP on (PRIGROUP.DI=groups.DI and PRIGROUP.MI=groups.MI) where rt{3}=1 and id={2} and " +
                    "  groups.di={0} and idType={1})" +
                    " and di={0} and idType={1}",accessDevice.di,idtype,cardID,groupCount),null);

                // A non-empty result means the card sits in a group that has this rt column set;
                // the rows then hold every member of those groups for the same device and idtype.
                if (dtGroups != null && dtGroups.Rows.Count > 0)
                {
                    //读取分组
                    if (!accessDevice.groupsContains(cardID, groupCount))
                    {
                        Logger.Info("重新创建");

                        accessDevice.createGroups(dtGroups, groupCount);

                        if (Logger.DebugMode)
                        {
                            foreach (List<Int64> id in accessDevice.groups.srcCards.Values)
                            {
                                foreach (Int64 i in id)
                                {
                                    StringBuilder id1 = new StringBuilder("src===");

                                    id1.Append(i + ",");
                                    Logger.Debug(id1);
                                }
                            }
                        }
                   
                        
                    }
                    //添加签到卡
                    if (accessDevice.addToGroups(cardID, groupCount))
                    {
                        // When addToGroups returns true, a multi-person confirmation is queued and
                        // the immediate report is suppressed.
                        addCenterVerify(evt, cardID, false,true);
                        result = false;
                    }
                    if (Logger.DebugMode)
                    {
                        foreach (List<Int64> id in accessDevice.groups.cards.Values)
                        {
                            foreach (Int64 i in id)
                            {
                                StringBuilder id1 = new StringBuilder("src===");

                                id1.Append(i + ",");
                                Logger.Debug(id1);
                            }
                        }
                    }
                    // updateEvt runs on every group path, whether or not a confirmation was
                    // queued.
                    evt.updateEvt();

                }
                else
                {
                    //检验单卡
                    int.TryParse(dtAccessPri.Rows[0][string.Format("rt{0}", groupCount)].ToString(), out priSet);

                    //需要考勤
                    if (priSet == 1)
                    {
                        // A single card needs confirmation only when its rt column parses to 1. A
                        // non-numeric value makes TryParse yield 0, so such a swipe is reported.
                        result = false;
                        addCenterVerify(evt, cardID, false,false);
                    }
                }
              



               
                      

            }

            return result;
        }

        /// <summary>
        /// Needs an existing row for this device and tunnel with ack below 200 or already a
        /// delayed-card request. The update then rewrites every row for that device and tunnel to a
        /// new DelayedCardRequest stamped with the current time. Only a successful update raises
        /// SendCenterConfirmOK and queues CenterConfirmRequestFactory; both callers pass newVersion
        /// false, so the factory receives true.
        /// </summary>
        protected void addCenterVerify(DEVICE_EVENT evt,Int64 cardNum,Boolean newVersion,Boolean morePeople)
        {
            //加延时考勤
            DataTable dt = localDataBase.localRequestDataTable(String.Format(
                "select * from accesstunnel_request where di={0} and tunnel={1} and (ack <200 or ri={2})"
                , currentDevice.di, evt.Owner, (Byte)RequestCommand.DelayedCardRequest), null);
            if (dt != null && dt.Rows.Count > 0)
            {
                if (localDataBase.localRequestOk(
                    String.Format("update accesstunnel_request set ri={0},tm={2},ack={4} where di={3} and tunnel={1}"
                   , (Byte)RequestCommand.DelayedCardRequest, evt.Owner, CommonHandler.DateTimeTolong(DateTime.Now), currentDevice.di, (Int32)AckType.NEW_REQUEST),
                    null))
                {
                    this.generateCenterVerifyEvent(GenerateEventType.SendCenterConfirmOK,evt);
                    handleRequestAction(new CenterConfirmRequestFactory(accessDevice, evt.Owner, cardNum, !newVersion, morePeople));
                }
                else
                {
                    this.generateCenterVerifyEvent(GenerateEventType.SendCenterConfirmFaild, evt);
                }
            }
            else
            {
                this.generateCenterVerifyEvent(GenerateEventType.SendCenterConfirmFaild, evt);
            }
        }

        /// <summary>
        /// Marks the finger unit on this tunnel online (ti is owner minus 5), the counterpart of
        /// the offline update for result 6. Error and timeout events are raised only when the owner
        /// has a configured door, for DInput 2 and 3 respectively.
        /// </summary>
        protected override void event_FingerEvent(DEVICE_EVENT evt)
        {
            Logger.Debug(String.Format("指纹机上线,通道{0},指纹数：{1}",evt.Owner,evt.EventTime));
            localDataBase.localRequestOk(string.Format("update fingerrequest set onl=1 where di={0} and ti={1}", currentDevice.di, evt.Owner - 5), null);
            if (accessDevice.getDoorNum(evt.Owner) != 0)
            {
                if (evt.DInput == 2)
                {
                    this.generateEvent(GenerateEventType.CheckFingerDataError, evt.Owner);
                }
                else if (evt.DInput == 3)
                {
                    this.generateEvent(GenerateEventType.CheckFingerDataTimeOut, evt.Owner);
                }
            }
        }

    }
}
