/*
 * Builds the password command package for one tunnel. listItems loads that tunnel's password
 * records from AccessPasswordService and converts them with fillToBytes for the list-package base.
 */
namespace ZenteRia.NewAccess.Package.Send
{
    using ZenteRia.NewAccess.Constant;
    using ZenteRia.NewAccess.Model;
    using ZenteRia.NewAccess.Service;
    using SysaniaCommon.Text;
    using System.Collections.Generic;

    /// <summary>
    /// 密码包
    /// </summary>
    public class SendPwd : SendListPackage
    {
        public SendPwd(int tunnelId,long emt):base(tunnelId,emt)
        {

        }
        /// <summary>
        /// Returns null for the fixed header. The holiday, privilege, schedule and tunnel list
        /// packages do not override it and keep the inherited header.
        /// </summary>
        protected override byte[] fixHeader => null;

        /// <summary>
        /// 密码包 密码集
        /// </summary>
        /// <returns></returns>
        public override List<IToBytes> listItems()
        {
            return fillToBytes(AccessPasswordService.Instance.list(tunnelId));
        }

        public override void updateCmdAckTypeByEtm(AckType ack, long etm)
        {
            
        }

        public override string packageName => "密码包";

        public override PackageType packType => PackageType.PwdCmd;
    }
}
