/*
 * Wraps a client request to upload fingerprints. The message goes to
 * NewAccessNonRequestFactoryBase, and handleFactory only defers to the inherited handling.
 */
using ZenteRia.Model.Message;
using ZenteRia.NewAccess.RequestFactory;

namespace MidaNo.RequestFactory.ClientRequestFactory.NewAccess.ClientNonSqlPackageHandler
{
    /// <summary>
    /// Fingerprint upload request; the override only calls the base handleFactory.
    /// </summary>
    public class ClientNonSqlUpLoadFingerFactory : NewAccessNonRequestFactoryBase
    {
        public ClientNonSqlUpLoadFingerFactory(InputNonSqlMessage message) : base(message)
        {
        }

        public override string FactoryName
        {
            get
            {
                return "请求上传指纹";
            }
        }

        /// <summary>
        /// Any extra step added here runs around the inherited handling, so put it before or after
        /// base.handleFactory as needed.
        /// </summary>
        public override void handleFactory()
        {
         

            base.handleFactory();

        }

      


    }
}
