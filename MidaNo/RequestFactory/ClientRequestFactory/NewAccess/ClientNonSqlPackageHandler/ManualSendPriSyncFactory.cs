/*
 * Manually pushes personal permissions to every tunnel that has a privilege-type tunnel request.
 * If there are no such requests, handleFactory sets a popup message and stops. Otherwise it sets a
 * progress-bar message listing the tunnel IDs. For each request it then adds a SendPriPackage to
 * requestList and calls insertCmdSql, which writes a matching TUNNEL_CMD row when enough data is
 * present.
 */
using SysaniaCommon;
using NormeTec;
using MidaNo.Message.MsgModle;
using MidaNo.Message.OutPut;
using ZenteRia.Model.Message;
using ZenteRia.NewAccess.Constant;
using ZenteRia.NewAccess.Model;
using ZenteRia.NewAccess.Package.Business;
using ZenteRia.NewAccess.Package.Send;
using ZenteRia.NewAccess.RequestFactory;
using ZenteRia.NewAccess.Service;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;

namespace MidaNo.RequestFactory.ClientRequestFactory.NewAccess.ClientNonSqlPackageHandler
{
    //手动下发权限
    public class ManualSendPriSyncFactory : NewAccessNonRequestFactoryBase
    {
        public ManualSendPriSyncFactory(InputNonSqlMessage message) : base(message)
        {


        }

        public override string FactoryName
        {
            get
            {
                return "手动发送同步个人权限";
            }
        }

        public override void handleFactory()
        {
            List<TunnelRequest> tunnelRequests = AccessTunnelRequestService.Instance.listByRequestType(DeviceRequestType.Privilege);
            if(tunnelRequests==null||tunnelRequests.Count<1)
            {
                Logger.Debug("手动发送同步权限的通道 是空的");
                var OutPutMessage = new SysaniaServerPublicMessage("弹窗事件");
                OutPutMessage.additionalMsg = "暂无权限需要下发，或者需要下发的权限设备不在线";
                OutPutMessage.fillData("权限下发");
                this.OutPutMessage = OutPutMessage;
                return;
            }

            // Example: privilege requests for tunnels 3 and 7 give "3,7". This becomes the
            // progress-bar group title, appears in its text and is logged.
            string tunnelIds = string.Join(",",tunnelRequests.Select(obj => { return obj.tunnelId.ToString(); }));
            OutputSysaniaServerGenericityMsg<ProgressBarMsgModel> outputModel = new OutputSysaniaServerGenericityMsg<ProgressBarMsgModel>(SysaniaMessageType.SysaniaServerMsg.GetName());
            outputModel.PopupEventModelType = (int)PopupEventModelType.progressbar_popup;
            outputModel.t = new ProgressBarMsgModel();
            outputModel.t.Maximum = tunnelRequests.Count;
            outputModel.t.GroupTitle = tunnelIds;
            outputModel.t.Text = string.Format("开始下发通道逻辑ID：{0} 的权限：", tunnelIds);
            outputModel.fillData("开始下发通道权限消息");
            this.OutPutMessage = outputModel;
           
            Logger.Debug(string.Format("手动发送同步权限的通道 逻辑ID:{0}", tunnelIds));
            SendPriPackage package = null;
            for (int i = 0; i < tunnelRequests.Count; i++)
            {
                var type = (DeviceRequestType)tunnelRequests[i].requestType;
                if (type == DeviceRequestType.Privilege)
                {
                    package = new SendPriPackage(tunnelRequests[i].tunnelId, CommonHandler.DateTimeTolong(DateTime.Now));
                    requestList.Add(package);
                    insertCmdSql(tunnelRequests[i], package);
                }
                // Sleeps 100 ms after every request, the last one included, so ten tunnels keep
                // handleFactory busy for at least one second.
                Thread.Sleep(100);
            }
        }
        public void insertCmdSql(TunnelRequest item, SendPriPackage priPackage)
        {
            // Placeholders 0 to 7 follow the column list. Only slot 4, UNM, is wrapped in quotes,
            // so every other value must be a bare number for the statement to stay valid.
            string sql = @"insert into TUNNEL_CMD(TUNNEL_ID,etm,CMD_TYPE,ack,UNM,DI,CMD_ENUM,TUNNEL_INDEX) 
values({0},{1},{2},{3},'{4}',{5},{6},{7})";
            var umn = "";
            // umn comes from the triggering message, not from the tunnel request. When it is
            // absent, no row is written for any tunnel.
            if (message.Parms.ContainsKey("umn"))
            {
                umn = message.Parms["umn"].ToString();
            }

            var di = "";
            if (item.di >= 0)
            {
                di = item.di.ToString();
            }

            var cmdEnum = "0";

            //工作模式
            var tunnelIndex = "";
            // A tunnel index of 0 or less leaves tunnelIndex empty, which blocks the insert below.
            if(item.tunnelIndex >0)
            {
                tunnelIndex = item.tunnelIndex.ToString();
            }
            var tunnelId = "";
            if(item.tunnelId>=0)
            {
                tunnelId = item.tunnelId.ToString();
            }


            // An empty value would leave a gap in the VALUES list, so the method logs the values
            // and returns without writing. cmdEnum is the constant "0" and never fails this check.
            if (string.IsNullOrWhiteSpace(umn) || string.IsNullOrWhiteSpace(di) || string.IsNullOrWhiteSpace(cmdEnum) || string.IsNullOrWhiteSpace(tunnelIndex))
            {
                Logger.Debug($"手动下发人员权限指令无法写入数据库 参数：umn:{umn} DI:{di} CMD_ENUM:{cmdEnum} tunnelIndex:{tunnelIndex} tunnelID:{tunnelId}");
                return;
            }

            // ack always receives 254, and CMD_TYPE receives the package's packType as an int.
            // Single quotes in umn are doubled so the value stays inside its quoted slot.
            DataBaseRequestHandleCenter.Instance.localRequestOk(string.Format(sql, tunnelId, priPackage.etm,
            ((int)priPackage.packType), 254, umn.Replace("'", "''"), di, cmdEnum, tunnelIndex), null);
        }
    }
}
