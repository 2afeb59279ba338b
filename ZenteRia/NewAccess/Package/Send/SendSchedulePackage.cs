namespace ZenteRia.NewAccess.Package.Send
{
    using System.Collections.Generic;

    using ZenteRia.NewAccess.Constant;
    using ZenteRia.NewAccess.Model;
    using ZenteRia.NewAccess.Service;

    /// <summary>
    /// The send schedule package.
    /// </summary>
    public class SendSchedulePackage : SendListPackage
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SendSchedulePackage"/> class.
        /// </summary>
        /// <param name="tunnelId">
        /// The tunnel id.
        /// </param>
        public SendSchedulePackage(int tunnelId)
            : base(tunnelId,0)
        {
        }

        /// <summary>
        /// The package name.
        /// </summary>
        public override string packageName
        {
            get
            {
                return "排班包";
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
            // Builds the items from the schedule list for this tunnel.
            return fillToBytes(AccessScheduleService.Instance.list(tunnelId));
        }

        /// <summary>
        /// The pack type.
        /// </summary>
        public override PackageType packType
        {
            get
            {
                return PackageType.ScheduleCmd;
            }
        }
    }
}
