/*
 * Factory for a remote emergency open outside linkage mode. It has a fixed name, and handleFactory
 * only calls the base implementation.
 */
using ZenteRia.Model.Message;
using ZenteRia.NewAccess.Package.Send;
using ZenteRia.NewAccess.RequestFactory;

namespace MidaNo.RequestFactory.ClientRequestFactory.NewAccess.ClientNonSqlPackageHandler
{
    public class TheRemoteEmergencyOpenFactory:NewAccessNonRequestFactoryBase
    {
        public TheRemoteEmergencyOpenFactory(InputNonSqlMessage message) : base(message)
        {
        }

        public override string FactoryName
        {
            get
            {
                return "新门禁远程紧急开门指令";
            }
        }

        public override void handleFactory()
        {


            base.handleFactory();
        }
    }
}
