/*
 * Sends the privilege records of one employee, chosen by wi, as a Set_UserPrivilege package. The
 * records are loaded when getSendDatas runs and framed by SendListPackage. Acknowledgements are
 * ignored.
 */
using System.Collections.Generic;
using ZenteRia.NewAccess.Constant;
using ZenteRia.NewAccess.Model;
using ZenteRia.NewAccess.Service;
using SysaniaCommon;

namespace ZenteRia.NewAccess.Package.Send
{
    /// <summary>
    /// 按人员权限发送 指定的卡片
    /// </summary>
    public class SendPriPackageByWI :SendListPackage
    {
        /// <summary>
        /// etm is fixed at 0 for this package.
        /// </summary>
        public SendPriPackageByWI(int wi, int tunnel)
            : base(tunnel, 0)
        {
            this.currentEmpWI = wi;
        }
        public override string packageName
        {
            get { return "根据人员WI发送权限包"; }
        }

        public int currentEmpWI
        {
            get;
            set;
        }

        public override PackageType packType
        {
            get { return PackageType.Set_UserPrivilege; }
        }
        public override List<IToBytes> listItems()
        {
            List<PriInfo> infos = AccessPriService.Instance.loadListByWI(currentEmpWI);

            return fillToBytes<PriInfo>(infos);
        }
        public override void updateCmdAckTypeByEtm(AckType ack, long etm)
        {
        }
    }
}
