/*
 * Builds a fingerprint sync for one tunnel. The constructor reads tunnelID and devSid from the
 * message parameters. handleFactory loads the permission list for that tunnel and sets a
 * progress-bar output message. It then queues one fingerprint request for each person on the list.
 * insertCmdSql writes a command row to TUNNEL_CMD for a given tunnel request and package.
 */
using SysaniaCommon;
using NormeTec;
using MidaNo.Message.MsgModle;
using MidaNo.Message.OutPut;
using ZenteRia.Model.Message;
using ZenteRia.Model.RequestFactory;
using ZenteRia.NewAccess.Constant;
using ZenteRia.NewAccess.Package.Business;
using ZenteRia.NewAccess.Package.Send;
using ZenteRia.NewAccess.RequestFactory;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MidaNo.RequestFactory.ClientRequestFactory.NewAccess.ClientNonSqlPackageHandler
{
    /// <summary>
    /// 同步指纹数据
    /// </summary>
    public class NewAccessDevSyncFGFactory : NewAccessNonRequestFactoryBase
    {
        public int tunnelID = 0 ;

        public NewAccessDevSyncFGFactory(ZenteRia.Model.Message.InputNonSqlMessage message)
            : base(message)
        {
            // TryParse leaves tunnelID at 0 when the value is not an integer, and handleFactory
            // then does nothing.
            if (message.Parms.ContainsKey("tunnelID"))
            {
                int.TryParse(message.Parms["tunnelID"].ToString(), out tunnelID);
            }

            if (message.Parms.ContainsKey("devSid"))
            {
                devSid = message.Parms["devSid"].ToString();
            }
        }

        public override string FactoryName
        {
            get
            {
                return "同步新门禁设备指纹";
            }
        }

        public string devSid { get; set; }
        

        public override void handleFactory()
        {

            // A tunnelID of 0 or below produces no output message and no requests.
            if (tunnelID > 0)
            {
                List<ZenteRia.NewAccess.Model.PriInfo> priList = ZenteRia.NewAccess.Service.AccessPriService.Instance.loadListByTunnelId(tunnelID);

                if (priList != null && priList.Count > 0)
                {
                    // Joins every person's wi into one comma-separated list for the progress text.
                    // For example, 3, 7 and 9 become "3,7,9".
                    string progressBarMsg = "同步该设备中人员编号：" + string.Join(",", priList.Select(obj => { return obj.wi.ToString(); })) + "的指纹数据";

                    OutputSysaniaServerGenericityMsg<ProgressBarMsgModel> message = new OutputSysaniaServerGenericityMsg<ProgressBarMsgModel>(EnumToString.GetName(SysaniaMessageType.ProgressbarMsg));
                    message.PopupEventModelType = 99;
                    message.t = new ProgressBarMsgModel();
                    // The bar maximum is the number of people plus 60. Three people give 63.
                    message.t.Maximum = priList.Count + 60;
                    message.t.GroupTitle = "同步指纹数据";
                    message.t.Text = progressBarMsg;
                    message.fillData(progressBarMsg);

                    this.OutPutMessage = message;

                    SendRequestGetFinger PackageGetFGSend = null;
                    // Each request gets its own current timestamp and the shared input message.
                    // Each reply is routed to getDevFGOk.
                    foreach (var item in priList)
                    {
                        PackageGetFGSend = new SendRequestGetFinger(item.wi, item.tunnelId, CommonHandler.DateTimeTolong(DateTime.Now));
                        PackageGetFGSend.mapToBus = PackageMapBusEnum.getDevFGOk;
                        PackageGetFGSend.message = this.message;

                        this.requestList.Add(PackageGetFGSend);
                    }
                }
                else
                {
                    // A null or empty permission list still gives a progress message, with a
                    // maximum of 5, but queues no requests.
                    string progressBarMsg = "该设备尚未添加人员权限无法同步指纹数据";

                    OutputSysaniaServerGenericityMsg<ProgressBarMsgModel> message = new OutputSysaniaServerGenericityMsg<ProgressBarMsgModel>(EnumToString.GetName(SysaniaMessageType.ProgressbarMsg));
                    message.PopupEventModelType = 99;
                    message.t = new ProgressBarMsgModel();
                    message.t.Maximum = 5;
                    message.t.GroupTitle = "同步指纹数据";
                    message.t.Text = progressBarMsg;
                    message.fillData(progressBarMsg);

                    this.OutPutMessage = message;

                }

            }

        }

        public void insertCmdSql(ZenteRia.NewAccess.Model.TunnelRequest item, SendPriPackage priPackage)
        {
            // Values are placed into the statement text with string.Format. Only UNM sits inside
            // quotes.
            string sqlInfo = @"insert into TUNNEL_CMD(TUNNEL_ID,etm,CMD_TYPE,ack,UNM,DI,CMD_ENUM,TUNNEL_INDEX) values({0},{1},{2},{3},'{4}',{5},{6},{7})";

            string UMN = ""; //操作员工号  取  HD_ACCESS_ONLYID FromUTF8 报文获取
            if (this.message.Parms.ContainsKey("umn"))
            {
                UMN = this.message.Parms["umn"].ToString();
            }

            string di = "";
            if (item.di >= 0)
            {
                di = item.di.ToString();
            }
            // Always "0", so it can never trip the blank check below.
            string CMD_ENUM = "0";

            string TUNNEL_INDEX = "";
            // A tunnelIndex of 0 leaves this blank, which makes the method log and skip the
            // insert.
            if (item.tunnelIndex > 0)
            {
                TUNNEL_INDEX = item.tunnelIndex.ToString();
            }

            string TUNNEL_ID = "";
            if (item.tunnelId >= 0)
            {
                TUNNEL_ID = item.tunnelId.ToString();
            }

            // Any blank required field stops the insert. It is recorded only as a debug log entry
            // with all five values.
            if (string.IsNullOrWhiteSpace(UMN) || string.IsNullOrWhiteSpace(di) || string.IsNullOrWhiteSpace(CMD_ENUM) || string.IsNullOrWhiteSpace(TUNNEL_INDEX))
            {
                SysaniaCommon.Logger.Debug(string.Format("手动下发人员权限指令无法写入数据库 参数：umn:{0} DI:{1} CMD_ENUM:{2} tunnelIndex:{3} tunnelID:{4}", UMN, di, CMD_ENUM, TUNNEL_INDEX, TUNNEL_ID));
                return;
            }

            // Single quotes in UMN are doubled so that it stays inside its quoted SQL literal.
            DataBaseRequestHandleCenter.Instance.localRequestOk(string.Format(sqlInfo, TUNNEL_ID, priPackage.etm, (int)priPackage.packType, (byte)0xfe, UMN.Replace("'", "''"), di, CMD_ENUM, TUNNEL_INDEX), null);
        }
    }
}
