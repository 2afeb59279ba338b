/*
 * Linkage-mode emergency open factory. handleFactory queues exactly one SendCmd, built from the
 * whole input message, and adds nothing else.
 */
using ZenteRia.Model.Message;
using ZenteRia.NewAccess.Package.Send;
using ZenteRia.NewAccess.RequestFactory;

namespace MidaNo.RequestFactory.ClientRequestFactory.NewAccess.ClientNonSqlPackageHandler
{
    public class TheRemoteLianDongEmergencyOpenFactory:NewAccessNonRequestFactoryBase
    {
        public TheRemoteLianDongEmergencyOpenFactory(InputNonSqlMessage message) : base(message)
        {
        }

        public override string FactoryName
        {
            get
            {
                return "新门禁远程 联动模式 紧急开门指令";
            }
        }

        public override void handleFactory()
        {
            this.requestList.Add(new SendCmd(this.message));
        }
    }
}
