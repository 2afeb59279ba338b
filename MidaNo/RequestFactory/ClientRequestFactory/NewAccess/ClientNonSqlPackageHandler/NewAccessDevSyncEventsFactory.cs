/*
 * Builds one request asking a tunnel's device for its events. The constructor reads tunnelID,
 * devSid and devDid from the message parameters when they are present. handleFactory creates a
 * SendGetEventPackage for that tunnel with the current time, maps it to the client bus type,
 * attaches the source message and adds it to requestList. insertCmdSql writes a TUNNEL_CMD row for
 * a tunnel request and a permission package, and skips the write when a required value is empty.
 */
using SysaniaCommon;
using NormeTec;
using ZenteRia.Model.Message;
using ZenteRia.NewAccess.Constant;
using ZenteRia.NewAccess.Model;
using ZenteRia.NewAccess.Package.Send;
using ZenteRia.NewAccess.RequestFactory;
using System;
using System.Collections.Generic;

namespace MidaNo.RequestFactory.ClientRequestFactory.NewAccess.ClientNonSqlPackageHandler
{
    public class NewAccessDevSyncEventsFactory : NewAccessNonRequestFactoryBase
    {
        public int tunnelID = 0;
        public int tunnelIndex = 0;
        public NewAccessDevSyncEventsFactory(InputNonSqlMessage message) : base(message)
        {

            if (message.Parms.ContainsKey("tunnelID"))
            {
                // A missing or non-numeric value leaves tunnelID at 0, and the package is then
                // built for tunnel 0.
                int.TryParse(message.Parms["tunnelID"].ToString(), out tunnelID);
            }


            if (message.Parms.ContainsKey("devSid"))
            {
                devSid = message.Parms["devSid"].ToString();
            }

            if (message.Parms.ContainsKey("devDid"))
            {
                devDid = message.Parms["devDid"].ToString();
            }
        }

        public override string FactoryName
        {
            get
            {
                return "同步新门禁设备事件";
            }
        }
        public string devSid { get; set; }
        public string devDid { get; set; }




        public override void handleFactory()
        {
            SendGetEventPackage package = null;
            package = new SendGetEventPackage(tunnelID, CommonHandler.DateTimeTolong(DateTime.Now));
            package.mapToBus = DefaultValue.ClientBusPackageType;
            package.message = this.message;
            // The device identifiers are copied onto the package only in communication mode. A
            // missing devSid or devDid key leaves that property null.
            if (message.Parms.ContainsKey("communicationMode"))
            {
                package.communicationMode = 1;
                package.devSid = devSid;
                package.devDid = devDid;
            }

            requestList.Add(package);
            
        }

        public void insertCmdSql(TunnelRequest item, SendPriPackage priPackage)
        {
            // The placeholder order matches the column list: tunnelId, etm, CMD_TYPE from
            // packType, ack fixed at 254, UNM, DI, CMD_ENUM, then tunnelIndex.
            string sql = @"insert into TUNNEL_CMD(TUNNEL_ID,etm,CMD_TYPE,ack,UNM,DI,CMD_ENUM,TUNNEL_INDEX) 
values({0},{1},{2},{3},'{4}',{5},{6},{7})";
            var umn = "";
            // umn comes from this factory's message, not from the tunnel request, so every row
            // written through this factory gets the same value.
            if (message.Parms.ContainsKey("umn"))
            {
                umn = message.Parms["umn"].ToString();
            }

            var di = "";
            // A negative di leaves di empty. Zero and above are kept, so a di of 0 is written as
            // 0.
            if (item.di >= 0)
            {
                di = item.di.ToString();
            }

            var cmdEnum = "0";

            //工作模式
            var tunnelIndex = "";
            // A tunnel index of 0 or less leaves tunnelIndex empty and stops the insert.
            if (item.tunnelIndex > 0)
            {
                tunnelIndex = item.tunnelIndex.ToString();
            }
            var tunnelId = "";
            if (item.tunnelId >= 0)
            {
                tunnelId = item.tunnelId.ToString();
            }

            // cmdEnum is the constant "0", so only umn, di and tunnelIndex can fail this check. On
            // failure the values are logged and nothing is written.
            if (string.IsNullOrWhiteSpace(umn) || string.IsNullOrWhiteSpace(di) || string.IsNullOrWhiteSpace(cmdEnum) || string.IsNullOrWhiteSpace(tunnelIndex))
            {
                Logger.Debug($"手动下发人员权限指令无法写入数据库 参数：umn:{umn} DI:{di} CMD_ENUM:{cmdEnum} tunnelIndex:{tunnelIndex} tunnelID:{tunnelId}");
                return;
            }

            // Only UNM is quoted and escaped; tunnelId goes into TUNNEL_ID. A negative tunnel
            // ID would leave it empty and break the SQL, since it is not checked above.
            DataBaseRequestHandleCenter.Instance.localRequestOk(string.Format(sql, tunnelId, priPackage.etm,
            ((int)priPackage.packType), 254, umn.Replace("'", "''"), di, cmdEnum, tunnelIndex), null);
        }
    }
}
