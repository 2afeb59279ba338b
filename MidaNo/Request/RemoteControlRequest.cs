/*
 * Sends queued remote-control commands from the cht table to one controller and records the
 * controller's answers. SendRequest takes a waiting row, builds and sends the packet through
 * ImportDll according to the command type in ct and the parameters cp1 to cp5, marks the row
 * StartSend or Error, and keeps its ci in ciNum. handleRemoteCommand then matches a DEVICE_EVENT
 * to that row, except that EXIT events go to a pending cabin_request instead. SendRequest must run
 * first, because ciNum stays 0 until then and replies are ignored.
 */
using System.Linq;
using System.Data;
using ZenteRia.Model.Event;
using NormeTec;
using SysaniaCommon;

namespace MidaNo.Request
{
    /// <summary>
    /// 客户端发送给控制器的远程控制命令
    /// </summary>
    public class RemoteControlRequest : CommandRequest
    {
        /// <summary>
        /// Holds the ci of the last row sent; 0 until SendRequest finds a row. It is not cleared
        /// after a reply, but a second reply finds no row once its ack is no longer StartSend.
        /// </summary>
        long ciNum;
        public RemoteControlRequest(DeviceBase device)
            : base(device)
        {
            // The request starts out expecting an answer; SendRequest turns this off only for
            // unknown command types.
            NeedAnswerRequest = true;
        } 


        #region CommandRequest 成员

        public override string RequestName
        {
            get { return string.Format("远程控制"); }
        }


        public override int SendRequest(byte[] buffer)
        {
            // Stays 0, and 0 is returned, when no row waits or the command type is unknown.
            int sendBackLength = 0;
            // Only the oldest waiting command for this device is taken per send, by ascending ci.
            string sqlCommandStr = string.Format("select first 1 * from cht where di={0} and ack={1} order by ci asc", controller.di, (byte)AckType.Wait);
            DataTable dt = localDataBase.localRequestDataTable(sqlCommandStr,null);
            // dt is not null-checked here, unlike the other requests.
            if (dt.Rows.Count > 0)
            {
                string updataAckStr = "update cht set ack={0} where ci={1}";
                long ci = long.Parse(dt.Rows[0]["ci"].ToString());
                // StartSend is the ack written for every known command type; only the default
                // branch changes it.
                AckType type = AckType.StartSend;
                // ct is parsed as a byte, so a value above 255 or a non-numeric value throws
                // before any ack is written; a byte with no matching member falls to default.
                RemoteControlType rct = (RemoteControlType)byte.Parse(dt.Rows[0]["ct"].ToString());
                switch (rct)
                {
                    case RemoteControlType.SetParms:
                        // All five parameters cp1 to cp5 must fit in a byte or byte.Parse throws.
                        byte[] parm = new byte[5];
                        parm[0] = byte.Parse(dt.Rows[0]["cp1"].ToString());
                        parm[1] = byte.Parse(dt.Rows[0]["cp2"].ToString());
                        parm[2] = byte.Parse(dt.Rows[0]["cp3"].ToString());
                        parm[3] = byte.Parse(dt.Rows[0]["cp4"].ToString());
                        parm[4] = byte.Parse(dt.Rows[0]["cp5"].ToString());
                        sendBackLength = ImportDll.SendReaderMoton(buffer, parm);
                        break;
                    case RemoteControlType.OutputCommand:
                        int value = 0;
                        byte bb1 = byte.Parse(dt.Rows[0]["cp1"].ToString());
                        byte bb2 = byte.Parse(dt.Rows[0]["cp2"].ToString());
                        byte bb3 = byte.Parse(dt.Rows[0]["cp3"].ToString());
                        byte bb4 = byte.Parse(dt.Rows[0]["cp4"].ToString());
                        // cp1 maps to bit 0x80 and cp2..cp4 to bits 0x04, 0x02, 0x01; e.g. cp1=1,
                        // cp3=1 gives 0x82.
                        if (bb1 > 0)
                        {
                            value |= 0x80;
                        }
                        if (bb2 > 0)
                        {
                            value |= 0x04;
                        }
                        if (bb3 > 0)
                        {
                            value |= 0x02;
                        }
                        if (bb4 > 0)
                        {
                            value |= 0x01;
                        }
                        sendBackLength = ImportDll.SendExOutput(buffer, value);
                        break;
                    case RemoteControlType.RemoteControl:
                        // Sent as a REMOTE_COMMAND (0xC0) control operation, with cp1 to cp3
                        // passed as ints.
                        sendBackLength = ImportDll.SendControl(buffer, (int)OperationType.REMOTE_COMMAND, int.Parse(dt.Rows[0]["cp1"].ToString()), int.Parse(dt.Rows[0]["cp2"].ToString()), int.Parse(dt.Rows[0]["cp3"].ToString()));
                        break;
                    case RemoteControlType.AccessOutputCmd:
                        // Only cp1 comes from the row; the other arguments are fixed values passed
                        // as they stand.
                        sendBackLength = ImportDll.SendControlSpecial(buffer, 1, int.Parse(dt.Rows[0]["cp1"].ToString()), 170, 170);
                        break;
                    // Unknown command types are marked Error and expect no answer so the row is
                    // not retried.
                    default:
                        type = AckType.Error;
                        NeedAnswerRequest = false;
                        break;
                }
                // The row's ack is updated even when the send failed, and ciNum remembers which
                // row the reply belongs to.
                localDataBase.localRequestOk(string.Format(updataAckStr, (byte)type, ci));
                ciNum = ci;
            }
            return sendBackLength;
        }

        #endregion

        /// <summary>
        /// 处理远程命令
        /// </summary>
        public GenerateEventType handleRemoteCommand(DEVICE_EVENT evt)
        {
            // Stays None for every non-EXIT event and for an EXIT whose cabin request type is not
            // listed below.
            GenerateEventType result = GenerateEventType.None;
            // An EXIT event refers to a running burn or upgrade (ack above 200), not to the remote
            // command.
            if (evt.EventType == (byte)AckType.EXIT)
            {

                // Any request of this device with ack above 200 matches, but only the first
                // returned row decides the result.
                string commandStr = string.Format(@"select  *  from cabin_request where di={0} and ack>200", controller.di);

                DataTable temp = localDataBase.localRequestDataTable(commandStr,null);
                if (temp.Rows.Count > 0)
                {
                    // An ri outside the listed cases leaves result None, yet the cabin_request row
                    // is still reset below.
                    switch ((byte.Parse(temp.Rows[0]["ri"].ToString())))
                    {
                        case (byte)CabinRequestType.DownloadNewVoice:
                            result = GenerateEventType.DownLoadVoiceDataFaild;
                            break;
                        case (byte)CabinRequestType.DownLoadVoice:
                            result = GenerateEventType.DownLoadVoiceDataFaild;
                            break;
                        case (byte)CabinRequestType.UpgradeFirmware:
                            result = GenerateEventType.UpgradeFirmwareFaild;
                            break;
                        case (byte)CabinRequestType.LedSetting:
                            result = GenerateEventType.LedSettingFaild;
                            break;
                    }
                    //本地保存结果
                    localDataBase.localRequestOk(string.Format(@"update cabin_request set ack={0} ,data=null where di={1} ", evt.EventType, controller.di));
                }


            }
            else if (ciNum > 0)
            {
                // Reached only for non-EXIT events after SendRequest has set ciNum.
                string updataAckStr = @"update cht set ack={0} where ci={1}";
                // Matches only the row that was sent, and only while its ack is still StartSend.
                string sqlCommandStr = string.Format("select * from cht where di={0} and ack={1} and ci={2} order by ci asc", controller.di, (byte)AckType.StartSend, ciNum);
                DataTable dt = localDataBase.localRequestDataTable(sqlCommandStr,null);
                if (dt.Rows.Count > 0)
                {
                    RemoteControlType rct = (RemoteControlType)byte.Parse(dt.Rows[0]["ct"].ToString());
                    // Only Success has extra handling; every other event type just becomes the
                    // row's ack below.
                    switch (evt.EventType)
                    {
                        case (byte)AckType.Success:
                            // On success of a SetParms command the five parameters are copied into
                            // the cabin_dev settings.
                            if (rct == RemoteControlType.SetParms)
                            {
                                string sql = string.Format(@"UPDATE cabin_dev SET NST={0}, NND={1},SOT={2},EOT={3},TOT={4} WHERE DI={5}", dt.Rows[0]["cp1"].ToString(), dt.Rows[0]["cp2"].ToString(), dt.Rows[0]["cp3"].ToString(), dt.Rows[0]["cp4"].ToString(), dt.Rows[0]["cp5"].ToString(), controller.di);
                                localDataBase.localRequestOk(sql);
                            }
                            break;
                    }
                    // Any reply, success or not, is stored as the command's ack.
                    localDataBase.localRequestOk(string.Format(updataAckStr, evt.EventType, ciNum));
                }
            }
            // Only an EXIT event matched to a burn, upgrade or LED request yields a failure event;
            // every other path returns None.
            return result;
        }

    }
}
