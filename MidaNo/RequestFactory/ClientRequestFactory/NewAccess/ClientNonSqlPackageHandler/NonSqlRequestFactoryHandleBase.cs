/*
 * Base class for handlers that choose a request factory for a package type. The type is fixed in
 * the constructor. The default getRequestFactory returns null, which means no factory.
 */
using ZenteRia.NewAccess.Constant;
using ZenteRia.NewAccess.RequestFactory;

namespace MidaNo.RequestFactory.ClientRequestFactory.NewAccess.ClientNonSqlPackageHandler
{
    // MidaNo.PackageType (enclosing namespace) would win over the using of ZenteRia.NewAccess.Constant
    using PackageType = ZenteRia.NewAccess.Constant.PackageType;

    public abstract class NonSqlRequestFactoryHandleBase
    {
        public NonSqlRequestFactoryHandleBase(PackageType  type)
        {
            this.type = type;
        }

        public PackageType type { get; private set; }

        public virtual ZenteRia.Model.RequestFactory.RequestFactoryBase getRequestFactory(ZenteRia.Model.Message.InputNonSqlMessage message)
        {
            // Subclasses override this. Without an override, every message gets null.
            return null;
        }

    }
}
