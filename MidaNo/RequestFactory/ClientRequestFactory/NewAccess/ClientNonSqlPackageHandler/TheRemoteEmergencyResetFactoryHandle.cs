/*
 * Handles emergency reset. It returns the linkage-mode reset factory only when devMode is a
 * positive integer. In every other case it returns null, so no factory is produced.
 */
using ZenteRia.NewAccess.Constant;
using ZenteRia.NewAccess.RequestFactory;

namespace MidaNo.RequestFactory.ClientRequestFactory.NewAccess.ClientNonSqlPackageHandler
{
    // MidaNo.PackageType (enclosing namespace) would win over the using of ZenteRia.NewAccess.Constant
    using PackageType = ZenteRia.NewAccess.Constant.PackageType;

    public class TheRemoteEmergencyResetFactoryHandle: NonSqlRequestFactoryHandleBase
    {
        public TheRemoteEmergencyResetFactoryHandle(PackageType type) : base(type)
        {
        }
        public override ZenteRia.Model.RequestFactory.RequestFactoryBase getRequestFactory(ZenteRia.Model.Message.InputNonSqlMessage message)
        {
            // int.Parse throws a FormatException if devMode is not an integer.
            if (message.Parms.ContainsKey("devMode") && int.Parse(message.Parms["devMode"].ToString()) > 0)
            {
                return new TheRemoteLianDongEmergencyResetFactory(message);
            }
            return null;
        }
    }
}
