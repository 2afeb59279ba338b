namespace ZenteRia.NewAccess.Package.Send
{
    using System.Collections.Generic;

    using SysaniaCommon;

    using ZenteRia.NewAccess.Constant;
    using ZenteRia.NewAccess.Model;
    using ZenteRia.NewAccess.Service;

    /// <summary>
    /// The send tunnel time.
    /// </summary>
    public class SendTunnelTime : SendListPackage
    {
        public SendTunnelTime(int tunnelId,long emt) : base(tunnelId,emt)
        {
        }

        /// <summary>
        /// The package name.
        /// </summary>
        public override string packageName
        {
            get
            {
                return "通道包";
            }
        }

        /// <summary>
        /// The list items.
        /// </summary>
        /// <returns>
        /// The <see cref="List"/>.
        /// </returns>
        public override List<IToBytes> listItems()
        {
            // Builds the items from the tunnel time groups for this tunnel.
            return fillToBytes(AccessTunnelTimeGroupService.Instance.list(tunnelId));
        }

        /// <summary>
        /// The pack type.
        /// </summary>
        public override PackageType packType
        {
            get
            {
                return PackageType.TunnelCmd;
            }
        }
    }
}
