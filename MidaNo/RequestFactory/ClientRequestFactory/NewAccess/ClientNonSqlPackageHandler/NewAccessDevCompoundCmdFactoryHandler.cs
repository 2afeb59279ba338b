/*
 * Picks which device synchronisation factory handles a non-SQL message, based only on the package
 * type fixed when the handler was built. The message itself is just passed through to the chosen
 * factory's constructor.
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

    /// <summary>
    /// 门禁设备复合指令
    /// </summary>
    public class NewAccessDevCompoundCmdFactoryHandler : NonSqlRequestFactoryHandleBase
    {
        public NewAccessDevCompoundCmdFactoryHandler(PackageType type):base(type)
        {
        }

       

        public override RequestFactoryBase getRequestFactory(InputNonSqlMessage message)
        {

            // GetIOEventOpen maps to NewAccessDevSyncEventsFactory, Private to
            // NewAccessDevSyncVersionFactory, and Group to NewAccessDevSyncFGFactory.
            switch (type)
            { 
                
                case PackageType.GetIOEventOpen:

                  
                    return new NewAccessDevSyncEventsFactory(message);
                   

                // GetEventOpen has its own case but returns null, the same as any type not listed,
                // so callers must cope with a null factory.
                case PackageType.GetEventOpen:

                    return null;
                   

                case PackageType.Private:

                    return new NewAccessDevSyncVersionFactory(message);

                    

                case PackageType.Group:

                    return new NewAccessDevSyncFGFactory(message);
                   
            
            }

            return null;
        }
    }
}
