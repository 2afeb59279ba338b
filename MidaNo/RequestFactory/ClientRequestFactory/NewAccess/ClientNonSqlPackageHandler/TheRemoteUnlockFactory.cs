/*
 * Remote unlock factory outside linkage mode. It runs the base handling unless the message carries
 * a result parameter that reads as false.
 */
using ZenteRia.Model.Message;
using ZenteRia.NewAccess.Package.Send;
using ZenteRia.NewAccess.RequestFactory;
using System;

namespace MidaNo.RequestFactory.ClientRequestFactory.NewAccess.ClientNonSqlPackageHandler
{
    public class TheRemoteUnlockFactory:NewAccessNonRequestFactoryBase
    {
        public TheRemoteUnlockFactory(InputNonSqlMessage message) : base(message)
        {}

        public override string FactoryName
        {
            get { return "新门禁远程开锁"; }
        }

        public override void handleFactory()
        {
            // Without a result key the base handling always runs.
            if (this.message.Parms.ContainsKey("result"))
            {
                // Convert.ToBoolean accepts "true" or "false" in any letter case and throws a
                // FormatException on other text.
                if (!Convert.ToBoolean(this.message.Parms["result"].ToString()))
                {
                    return;
                }
            }

            base.handleFactory();
        }
    }
}
