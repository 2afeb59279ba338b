/*
 * Handles emergency close. It returns the linkage-mode close factory when devMode is a positive
 * integer, and returns null otherwise.
 */
using ZenteRia.NewAccess.Constant;
using ZenteRia.NewAccess.RequestFactory;

namespace MidaNo.RequestFactory.ClientRequestFactory.NewAccess.ClientNonSqlPackageHandler
{
    // MidaNo.PackageType (enclosing namespace) would win over the using of ZenteRia.NewAccess.Constant
    using PackageType = ZenteRia.NewAccess.Constant.PackageType;

    public class TheRemoteEmergencyCloseFactoryHandle: NonSqlRequestFactoryHandleBase
    {
        public TheRemoteEmergencyCloseFactoryHandle(PackageType type) : base(type)
        {
        }
        public override ZenteRia.Model.RequestFactory.RequestFactoryBase getRequestFactory(ZenteRia.Model.Message.InputNonSqlMessage message)
        {
            // int.Parse throws a FormatException if devMode is not an integer. A missing devMode
            // or a value of 0 or below falls through to null.
            if (message.Parms.ContainsKey("devMode") && int.Parse(message.Parms["devMode"].ToString()) > 0)
            {
                return new TheRemoteLianDongEmergencyCloseFactory(message);
            }
            return null;
        }
    }
}
