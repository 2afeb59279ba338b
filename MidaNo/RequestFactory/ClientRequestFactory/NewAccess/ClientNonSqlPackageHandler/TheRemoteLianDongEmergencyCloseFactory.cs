/*
 * Linkage-mode emergency close factory. handleFactory queues exactly one SendCmd, built from the
 * whole input message, and adds nothing else.
 */
using ZenteRia.Model.Message;
using ZenteRia.NewAccess.Package.Send;
using ZenteRia.NewAccess.RequestFactory;

namespace MidaNo.RequestFactory.ClientRequestFactory.NewAccess.ClientNonSqlPackageHandler
{
    public class TheRemoteLianDongEmergencyCloseFactory:NewAccessNonRequestFactoryBase
    {
        public TheRemoteLianDongEmergencyCloseFactory(InputNonSqlMessage message) : base(message)
        {
        }

        public override string FactoryName
        {
            get 
            {
                return "新门禁远程 联动模式 紧急关指令";
            }
        }

        public override void handleFactory()
        {
            this.requestList.Add(new SendCmd(this.message));
        }
    }
}
