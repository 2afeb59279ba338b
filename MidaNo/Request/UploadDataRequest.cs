/*
 * Starts a transfer to a cabin device. It reads the device's cabin_request row joined to snd
 * through Parm1. If ack equals AckType.StartSend and the sd blob is present and small enough, it
 * loads the blob into the cabin, sets ack to 250 in the database, chooses the operation code from
 * ri and has the native SendControl encode the packet. Every other path sets ErrorCount to -1 and
 * IsFinished to true without encoding anything. A controller that is not a CabinDevice is skipped.
 */
using System.Linq;
using SysaniaCommon;
using NormeTec;
using System.Data;
namespace MidaNo.Request
{
    /// <summary>
    /// 更新服务器数据
    /// </summary>
    public class UploadDataRequest : CabinDeviceRequestBase
    {


        public UploadDataRequest(DeviceBase device) : base(device)
        {
            // No answer is expected for this request.
            NeedAnswerRequest = false;
        }

        #region ControllerRequestBase 成员

        public override string RequestName
        {
            get
            {
                return "远程烧写";
            }
        }

        public override int SendRequest(byte[] buffer)
        {

            CabinDevice cabin = controller as CabinDevice;
            if (cabin != null)
            {
                string commandStr = string.Format(@"select * from cabin_request join snd on snd.si=cabin_request.Parm1 where di={0}", controller.di);
                DataTable temp = localDataBase.localRequestDataTable(commandStr, null);
                if (temp != null && temp.Rows.Count > 0)
                {
                    // Only the first joined row is used; its ack is compared with
                    // AckType.StartSend as a byte.
                    if (byte.Parse(temp.Rows[0]["ack"].ToString()) == (byte)AckType.StartSend)
                    {
                        //查找数据库里面是否存在指定的数据，如果不存在则直接返回 
                        if (string.IsNullOrEmpty(temp.Rows[0]["sd"].ToString()))
                        {
                            cabDevice.ErrorCount = -1;
                            cabin.IsFinished = true;
                            return sendBackLength;
                        }
                        //检查发送的声音文件大小
                        byte[] soundData = (byte[])(temp.Rows[0]["sd"]);


                        // Data of 2097152 bytes or more goes to the else branch below and is not
                        // sent.
                        if (soundData.Length < 2097152)
                        {
                            // The cabin's error count, finished flag and data buffer are reset
                            // before the new transfer starts.
                            cabin.ErrorCount = 0;
                            //重置数据
                            cabin.IsFinished = false;
                            cabin.Data = soundData;
                            //更新为开始传送

                            localDataBase.localRequestOk(string.Format("update cabin_request set ack={0} where di={1}", 250, controller.di));
                            OperationType operation = OperationType.BURNING_VOICE;


                            // byte.Parse throws if ri is not a number from 0 to 255. A value not
                            // listed here keeps BURNING_VOICE, and only the two voice cases set
                            // the cabin timeout to 180.
                            switch ((CabinRequestType)byte.Parse(temp.Rows[0]["ri"].ToString()))
                            {
                                case CabinRequestType.DownLoadVoice:

                                    cabin.timeout = 180;
                                    operation = OperationType.BURNING_VOICE;
                                    break;
                                case CabinRequestType.DownloadNewVoice:

                                    cabin.timeout = 180;
                                    operation = OperationType.Burning_Voice_New;
                                    break;
                                case CabinRequestType.UpgradeFirmware:
                                    operation = OperationType.UpgradeFirmware;
                                    break;
                                case CabinRequestType.LedSetting:
                                    operation = OperationType.LedSetting;
                                    break;
                            }
                            sendBackLength = ImportDll.SendControl(buffer, (int)operation, 170, 170, 170);
                        }
                        else
                        {
                            // Same ending as the empty-data case; sendBackLength is returned
                            // unchanged.
                            cabDevice.ErrorCount = -1;
                            cabin.IsFinished = true;
                            return sendBackLength;
                        }
                    }
                    else
                    {
                        cabDevice.ErrorCount = -1;
                        cabin.IsFinished = true;
                        return sendBackLength;
                    }
                }
            }
            return sendBackLength;
        }

        #endregion
    }


}
