/*
 * Picks between two fingerprint factories. The remote-input factory is chosen only when both
 * ICCard and fingerCRC are present and both equal fixed values. Every other message gets the
 * upload factory.
 */
using ZenteRia.NewAccess.Constant;
using ZenteRia.NewAccess.RequestFactory;
using System;

namespace MidaNo.RequestFactory.ClientRequestFactory.NewAccess.ClientNonSqlPackageHandler
{
    // MidaNo.PackageType (enclosing namespace) would win over the using of ZenteRia.NewAccess.Constant
    using PackageType = ZenteRia.NewAccess.Constant.PackageType;

    public class RequstToUploadFingerFactoryHandle: NonSqlRequestFactoryHandleBase
    {
        public RequstToUploadFingerFactoryHandle(PackageType type) : base(type)
        {
        }

        public override ZenteRia.Model.RequestFactory.RequestFactoryBase getRequestFactory(ZenteRia.Model.Message.InputNonSqlMessage message)
        {
            // The check is an exact string comparison on ToString, so the same number with leading
            // zeros or spaces does not match.
            if (message.Parms.ContainsKey("ICCard") && message.Parms.ContainsKey("fingerCRC") 
                && ("2863311530".Equals(message.Parms["ICCard"].ToString())) && ("1431655765".Equals(message.Parms["fingerCRC"].ToString())))
            {
                return new ClientNonSqlRemoteInputFingerFactory(message);
            }

            return new ClientNonSqlUpLoadFingerFactory(message);
        }
    }
}
