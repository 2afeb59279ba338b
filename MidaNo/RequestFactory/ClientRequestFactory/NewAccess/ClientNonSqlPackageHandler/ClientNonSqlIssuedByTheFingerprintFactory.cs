/*
 * Gives this non-SQL message factory its display name. All request building is left to the
 * inherited handleFactory, which is called unchanged.
 */
using ZenteRia.Model.Message;
using ZenteRia.NewAccess.RequestFactory;

namespace MidaNo.RequestFactory.ClientRequestFactory.NewAccess.ClientNonSqlPackageHandler
{
    public class ClientNonSqlIssuedByTheFingerprintFactory : NewAccessNonRequestFactoryBase
    {
        public ClientNonSqlIssuedByTheFingerprintFactory(InputNonSqlMessage message) : base(message)
        {
        }

        public override string FactoryName
        {
            get
            {
                return "指纹下发";
            }
        }

        public override void handleFactory()
        {
          


            base.handleFactory();
          
        }




    }
}
