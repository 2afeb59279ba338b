using ZenteRia.Model.RequestFactory;
using ZenteRia.NewAccess.Constant;
using ZenteRia.NewAccess.Model;
using ZenteRia.NewAccess.Package.Send;
using ZenteRia.Model.Message;

namespace MidaNo.RequestFactory.ClientRequestFactory.NewAccess.ClientNonSqlPackageHandler
{
    public class IssuedByTheFingerprintFactoryHandle : NonSqlRequestFactoryHandleBase
    {
        public IssuedByTheFingerprintFactoryHandle(PackageType type) : base(type)
        {
        }

       

        /// <summary>
        /// Every message of this package type becomes a fingerprint push factory.
        /// </summary>
        public override RequestFactoryBase getRequestFactory(InputNonSqlMessage message)
        {
            return new ClientNonSqlIssuedByTheFingerprintFactory(message);
        }
    }
}
