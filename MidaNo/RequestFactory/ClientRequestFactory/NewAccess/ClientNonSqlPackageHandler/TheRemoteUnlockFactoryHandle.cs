/*
 * Handles remote unlock. A positive devMode selects the linkage-mode unlock factory, and anything
 * else selects the plain unlock factory.
 */
using ZenteRia.NewAccess.Constant;
using ZenteRia.NewAccess.RequestFactory;

namespace MidaNo.RequestFactory.ClientRequestFactory.NewAccess.ClientNonSqlPackageHandler
{
    // MidaNo.PackageType (enclosing namespace) would win over the using of ZenteRia.NewAccess.Constant
    using PackageType = ZenteRia.NewAccess.Constant.PackageType;

    public class TheRemoteUnlockFactoryHandle: NonSqlRequestFactoryHandleBase
    {
        public TheRemoteUnlockFactoryHandle(PackageType type) : base(type)
        {
        }

        public override ZenteRia.Model.RequestFactory.RequestFactoryBase getRequestFactory(ZenteRia.Model.Message.InputNonSqlMessage message)
        {
            // int.Parse throws a FormatException if devMode is not an integer. A missing devMode,
            // or a value of 0 or below, takes the plain branch.
            if (message.Parms.ContainsKey("devMode") && int.Parse(message.Parms["devMode"].ToString()) > 0)
            {
                return new TheRemoteLianDongUnlockFactory(message);
            }

            return new TheRemoteUnlockFactory(message);
        }
    }
}
