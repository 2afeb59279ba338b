namespace ZenteRia.NewAccess.Package.Send
{
    using System.Collections.Generic;


    using NormeTec;

    using ZenteRia.Events;
    using ZenteRia.NewAccess.Constant;
    using ZenteRia.NewAccess.Model;
    using ZenteRia.NewAccess.Service;
    using SysaniaCommon.Text;

    /// <summary>
    /// The send pri package.
    /// </summary>
    public class SendPriPackage : SendListPackage
    {
        /// <summary>
        /// Initializes a new instance of the<see cref="SendPriPackage"/> class.
        /// </summary>
        /// <param name="tunnel">The tunnel.</param>
        /// <param name="emt"></param>
        public SendPriPackage(int tunnel,long emt)
            : base(tunnel,emt)
        {
        }

        /// <summary>
        /// 自定义包名称
        /// </summary>
        public override string packageName
        {
            get
            {
                return "权限包";
            }
        }

        /// <summary>
        /// 包类型
        /// </summary>
        public override PackageType packType
        {
            get
            {
                return PackageType.PriCmd;
            }
        }

        /// <summary>
        /// 包数据项
        /// </summary>
        /// <returns>
        /// The <see cref="List"/>.
        /// </returns>
        public override List<IToBytes> listItems()
        {
            // Loads every permission row stored for this tunnel and wraps each one as a byte item.
            // An empty list leaves the package with no items.
            return fillToBytes(AccessPriService.Instance.loadListByTunnelId(tunnelId)) ;
        }

        public override void updateCmdAckTypeByEtm(AckType ack, long etm)
        {
            // A tunnel id or etm of zero or below means there is no command row to mark, so the
            // update is skipped.
            if (tunnelId > 0 && etm > 0)
            {
                // Only the row matching both this tunnel and this etm is updated. The ack is
                // stored as its integer enum value.
                var sql = $"update TUNNEL_CMD set ACK = {(int)ack} where etm={etm} and TUNNEL_ID={tunnelId}";
                DataBaseRequestHandleCenter.Instance.localRequestOk(sql, null);
            }
        }
    }
}
