/*
 * Builds one device permission check request from a non-SQL message. The constructor copies
 * tunnelID, devSid and devDid from the message parameters when those keys exist. handleFactory
 * then creates a SendVeriyPriPackage stamped with the current time and resets its bus mapping to
 * the enum default. It switches communication mode on if the message carries that key, and adds
 * the package to requestList.
 */
using SysaniaCommon;
using ZenteRia.Model.Message;
using ZenteRia.NewAccess.Model;
using ZenteRia.NewAccess.Package.Business;
using ZenteRia.NewAccess.Package.Send;
using ZenteRia.NewAccess.RequestFactory;
using System;

namespace MidaNo.RequestFactory.ClientRequestFactory.NewAccess.ClientNonSqlPackageHandler
{
    public class ClientSendVeriyPriFactory : NewAccessNonRequestFactoryBase
    {
        public int tunnelID = 0;
        public ClientSendVeriyPriFactory(InputNonSqlMessage message) : base(message)
        {

            if (message.Parms.ContainsKey("tunnelID"))
            {
                // int.TryParse sets tunnelID to 0 when the value is not a whole number, so a bad
                // value cannot be told apart from an absent key.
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
                return "设备权限校验";
            }
        }

        public string devDid { get; set; }
        public string devSid { get; set; }

        public override void handleFactory()
        {

            SendVeriyPriPackage package = null;

            package = new SendVeriyPriPackage(message, CommonHandler.DateTimeTolong(DateTime.Now));

           

            package.mapToBus = default(PackageMapBusEnum);

            // Only the key's presence matters here; its value is not read, so even an empty entry
            // turns communication mode on.
            if (message.Parms.ContainsKey("communicationMode"))
            {
                package.communicationMode = 1;
            }
            requestList.Add(package);

        }

        public void insertCmdSql(TunnelRequest item,SendPriPackage priPackage)
        {
        }
    }
}
