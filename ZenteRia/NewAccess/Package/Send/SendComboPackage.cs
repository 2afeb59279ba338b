/*
 * Sends the tunnel's privilege combinations as a Set_ComboPrivilege package. SendListPackage turns
 * each combination into one body item and frames them. Acknowledgements are ignored.
 */
using SysaniaCommon;
using ZenteRia.NewAccess.Constant;
using ZenteRia.NewAccess.Model;
using ZenteRia.NewAccess.Service;
using System.Collections.Generic;

namespace ZenteRia.NewAccess.Package.Send
{
    /// <summary>
    /// 组合package
    /// </summary>
    public class SendComboPackage : SendListPackage
    {
        public SendComboPackage(int tunnel,long emt) : base(tunnel,emt)
        {
        }

        public override string packageName
        {
            get { return "组合权限包"; }
        }

        public override PackageType packType
        {
            get { return PackageType.Set_ComboPrivilege; }
        }

        public override List<IToBytes> listItems()
        {
            //获得所有权限组合
            List<ComboInfo> list = AccessComboService.Instance.list(tunnelId);
            return fillToBytes<ComboInfo>(list);
        }
        public override void updateCmdAckTypeByEtm(AckType ack, long etm)
        {
        }
    }
}
