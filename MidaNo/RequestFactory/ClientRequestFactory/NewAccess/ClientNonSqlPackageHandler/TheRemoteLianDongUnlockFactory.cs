/*
 * Linkage-mode remote unlock factory. handleFactory queues one unlock package built from the full
 * input message. It is chosen by the unlock handle when devMode is positive.
 */
using ZenteRia.Model.Message;
using ZenteRia.NewAccess.Package.Send;
using ZenteRia.NewAccess.RequestFactory;

namespace MidaNo.RequestFactory.ClientRequestFactory.NewAccess.ClientNonSqlPackageHandler
{
    /// <summary>
    /// 联动模式远程开锁工厂
    /// </summary>
    public class TheRemoteLianDongUnlockFactory : NewAccessNonRequestFactoryBase
    {
        public TheRemoteLianDongUnlockFactory(ZenteRia.Model.Message.InputNonSqlMessage message)
            : base(message)
        { }

        public override string FactoryName
        {
            get 
            { 
                return "新门禁联动模式远程开锁"; 
            }
        }

        public override void handleFactory()
        {
            this.requestList.Add(new SendTheRemoteLianDongUnlockPackage(this.message));
        }

        
    }
}
