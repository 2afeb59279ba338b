using ZenteRia.Model.Message;
using ZenteRia.NewAccess.Constant;

namespace ZenteRia.Model.RequestFactory
{
    /// <summary>
    /// Base of the factories built from a client's non-SQL command.
    /// </summary>
    public abstract class ClientNonSqlRequestFactoryBase : RequestFactoryBase
    {
        protected ClientNonSqlRequestFactoryBase(InputNonSqlMessage message)
        {
            this.message = message;
            packageType = message.getPackageType();
        }

        public InputNonSqlMessage message { get; private set; }

        public PackageType packageType { get; private set; }
    }
}
