/*
 * This handler is built with one package type but ignores it. It wraps every non-SQL message it
 * receives in a new ManualSendPriSyncFactory, so each call yields a factory for a full manual
 * permission push.
 */
using ZenteRia.Model.RequestFactory;
using ZenteRia.NewAccess.Constant;
using ZenteRia.NewAccess.Model;
using ZenteRia.NewAccess.Package.Send;
using ZenteRia.Model.Message;

namespace MidaNo.RequestFactory.ClientRequestFactory.NewAccess.ClientNonSqlPackageHandler
{
    // MidaNo.PackageType (enclosing namespace) would win over the using of ZenteRia.NewAccess.Constant
    using PackageType = ZenteRia.NewAccess.Constant.PackageType;

    public class ManualSendPriSyncFactoryHandler : NonSqlRequestFactoryHandleBase
    {
        public ManualSendPriSyncFactoryHandler(PackageType type):base(type)
        {
        }

      

        public override RequestFactoryBase getRequestFactory(InputNonSqlMessage message)
        {
            return new ManualSendPriSyncFactory(message);
        }
    }
}
