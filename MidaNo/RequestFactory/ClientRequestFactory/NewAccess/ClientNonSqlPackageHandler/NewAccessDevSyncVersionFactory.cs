/*
 * Requests the firmware version from one device. The constructor reads tunnelID, devSid and devDid
 * from the message parameters. handleFactory queues a single version request and routes its reply
 * to getDevVersionOK. insertCmdSql writes a TUNNEL_CMD row, using the same checks as the
 * fingerprint sync factory.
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

namespace MidaNo.RequestFactory.ClientRequestFactory.NewAccess.ClientNonSqlPackageHandler
{
    /// <summary>
    /// 同步设备版本工厂
    /// </summary>
    public class NewAccessDevSyncVersionFactory : NewAccessNonRequestFactoryBase
    {

        public int tunnelID  = 0 ;

        public int tunnelIndex = 0 ;

        /// <summary>
        /// Only tunnelID, devSid and devDid are read. tunnelIndex keeps its default of 0.
        /// </summary>
        public NewAccessDevSyncVersionFactory(ZenteRia.Model.Message.InputNonSqlMessage message)
            : base(message)
        {
            if (message.Parms.ContainsKey("tunnelID"))
            {
                // If tunnelID is missing or not an integer it stays 0. handleFactory does not
                // check it, so the request still goes out with tunnel 0.
                int.TryParse(message.Parms["tunnelID"].ToString(), out tunnelID);
            }

            if (message.Parms.ContainsKey("devSid"))
            {
                this.devSid = message.Parms["devSid"].ToString();
            }

            if (message.Parms.ContainsKey("devDid"))
            {
                this.devDid = message.Parms["devDid"].ToString();
            }
        }

        public string devSid { get; set; }

        public string devDid { get; set; }

        public override void handleFactory()
        {

            SendGetDevVersionPackage PackageGetVersionSend = null;
            PackageGetVersionSend = new SendGetDevVersionPackage(tunnelID, CommonHandler.DateTimeTolong(DateTime.Now));
            PackageGetVersionSend.mapToBus = PackageMapBusEnum.getDevVersionOK;
            PackageGetVersionSend.message = this.message;
            // Only the presence of the key matters, not its value. When it is present, mode 1 is
            // set and the device identifiers are copied onto the package.
            if (message.Parms.ContainsKey("communicationMode"))
            {
                PackageGetVersionSend.communicationMode = 1;
                PackageGetVersionSend.devSid = this.devSid;
                PackageGetVersionSend.devDid = this.devDid;
            }

            this.requestList.Add(PackageGetVersionSend);
        }

        public void insertCmdSql(ZenteRia.NewAccess.Model.TunnelRequest item, SendPriPackage priPackage)
        {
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
            string CMD_ENUM = "0";

            string TUNNEL_INDEX = "";
            if (item.tunnelIndex > 0)
            {
                TUNNEL_INDEX = item.tunnelIndex.ToString();
            }

            string TUNNEL_ID = "";
            if (item.tunnelId >= 0)
            {
                TUNNEL_ID = item.tunnelId.ToString();
            }

            // The insert is skipped and logged when UMN, di or a positive tunnelIndex is missing.
            // CMD_ENUM is always "0" and never blank.
            if (string.IsNullOrWhiteSpace(UMN) || string.IsNullOrWhiteSpace(di) || string.IsNullOrWhiteSpace(CMD_ENUM) || string.IsNullOrWhiteSpace(TUNNEL_INDEX))
            {
                SysaniaCommon.Logger.Debug(string.Format("上传设备版本信息指令无法写入数据库 参数：umn:{0} DI:{1} CMD_ENUM:{2} tunnelIndex:{3} tunnelID:{4}", UMN, di, CMD_ENUM, TUNNEL_INDEX, TUNNEL_ID));
                return;
            }

            // Single quotes in UMN are doubled before it goes into the quoted UNM value.
            DataBaseRequestHandleCenter.Instance.localRequestOk(string.Format(sqlInfo, TUNNEL_ID, priPackage.etm, (int)priPackage.packType, (byte)0xfe, UMN.Replace("'", "''"), di, CMD_ENUM, TUNNEL_INDEX), null);
        }

        public override string FactoryName
        {
            get { return "同步新门禁设备版本"; }
        }
    }
}
