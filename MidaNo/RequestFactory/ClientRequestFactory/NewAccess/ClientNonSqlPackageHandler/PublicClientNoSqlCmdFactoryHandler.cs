/*
 * Chooses the factory for a public non-SQL client command by the PackageType fixed at
 * construction. Each handle therefore serves one package type, and every message it receives takes
 * the same branch. A privilege-verify package gets a ClientSendVeriyPriFactory built from the
 * message.
 */
using ZenteRia.NewAccess.Constant;
using ZenteRia.NewAccess.RequestFactory;

namespace MidaNo.RequestFactory.ClientRequestFactory.NewAccess.ClientNonSqlPackageHandler
{
    // MidaNo.PackageType (enclosing namespace) would win over the using of ZenteRia.NewAccess.Constant
    using PackageType = ZenteRia.NewAccess.Constant.PackageType;

    public class PublicClientNoSqlCmdFactoryHandler: NonSqlRequestFactoryHandleBase
    {
        public PublicClientNoSqlCmdFactoryHandler(PackageType type) : base(type)
        {
        }

        /// <summary>
        /// Only SendVerifyAccessPrivilegePackage gets a factory. Every other type returns null.
        /// </summary>
        public override ZenteRia.Model.RequestFactory.RequestFactoryBase getRequestFactory(ZenteRia.Model.Message.InputNonSqlMessage message)
        {
            // Starting at null lets a type with no matching case fall through to the null return.
            ZenteRia.Model.RequestFactory.RequestFactoryBase baseRequest = null;

            switch (this.type)
            { 
                case PackageType.SendVerifyAccessPrivilegePackage:
                    {
                        baseRequest = new ClientSendVeriyPriFactory(message);
                    }
                    break;
            }

            return baseRequest;
        }
    }
}
