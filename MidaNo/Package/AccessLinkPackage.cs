/*
 * Link packets for access devices only hand the buffer to AccessPackage.handleRequest, which
 * writes any pending request as the reply.
 */
using MidaNo.RequestFactory.PackageRequestFactory;
using SysaniaCommon;

namespace MidaNo.Package
{
    /// <summary>
    /// 门禁联机包
    /// </summary>
    public class AccessLinkPackage : AccessPackage
    {
        public AccessLinkPackage(byte[] buffer)
            : base(buffer)
        {}
        protected override void handlePackage()
        {
            handleRequest();
        }
    }
}
