/*
 * Wraps a client request for remote fingerprint enrolment. The constructor hands the message to
 * NewAccessNonRequestFactoryBase, and handleFactory does nothing but run the inherited handling.
 */
using ZenteRia.Model.Message;
using ZenteRia.NewAccess.RequestFactory;

namespace MidaNo.RequestFactory.ClientRequestFactory.NewAccess.ClientNonSqlPackageHandler
{
    /// <summary>
    /// Remote fingerprint enrolment request; the override only calls the base handleFactory.
    /// </summary>
    public class ClientNonSqlRemoteInputFingerFactory : NewAccessNonRequestFactoryBase
    {
        public ClientNonSqlRemoteInputFingerFactory(InputNonSqlMessage message) : base(message)
        {
        }

        public override string FactoryName
        {
            get
            {
                return "请求远程录入指纹";
            }
        }

        /// <summary>
        /// This override adds no steps of its own, so removing base.handleFactory would leave the
        /// request with no handling.
        /// </summary>
        public override void handleFactory()
        {
           
            base.handleFactory();

        }




    }
}
