/*
 * Sends a remote unlock using the same What_LianDongUnLock type as the linked unlock. It adds no
 * body, so the base sends one empty-body package. It keeps the inherited no-op acknowledgement
 * handling.
 */
using SysaniaCommon;
using ZenteRia.Model.Message;
using ZenteRia.NewAccess.Constant;
using System.Collections.Generic;

namespace ZenteRia.NewAccess.Package.Send
{
    /// <summary>
    /// 远程开门
    /// </summary>
    public class SendTheRemoteUnlockPackage : SendTunnelPackage
    {
        /// <summary>
        /// tunnelID is required. tunnelIndex defaults to 0 when absent, and nothing in this class
        /// reads it.
        /// </summary>
        public SendTheRemoteUnlockPackage(InputNonSqlMessage message,long emt)
            : base(int.Parse((message.Parms)["tunnelID"].ToString()),
                        message.Parms.ContainsKey("tunnelIndex") ?
                            int.Parse((message.Parms)["tunnelIndex"].ToString()) : 0
                        , emt)
        {
        }
        public override List<byte[]> getSendDatas()
        {
            return base.getSendDatas();
        }

        public override string packageName
        {
            get { return "新门禁远程开门"; }
        }

        public override PackageType packType
        {
            get { return PackageType.What_LianDongUnLock; }
        }
    }
}
