namespace ZenteRia.NewAccess.Package.Send
{
    using System.Collections.Generic;


    using ZenteRia.NewAccess.Constant;
    using ZenteRia.NewAccess.Model;
    using ZenteRia.NewAccess.Service;

    /// <summary>
    /// The send holiday package.
    /// </summary>
    public class SendHolidayPackage : SendListPackage
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SendHolidayPackage"/> class.
        /// </summary>
        /// <param name="tunnelId">
        /// The tunnel id.
        /// </param>
        public SendHolidayPackage(int tunnelId)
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
                return "节假日包";
            }
        }

        /// <summary>
        /// The list items.
        /// </summary>
        /// <returns>
        /// The <see cref="List{T}"/>.
        /// </returns>
        public override List<IToBytes> listItems()
        {
            // Builds the items from the holiday list for this tunnel.
            return fillToBytes(AccessHolidayService.Instance.list(tunnelId));
        }

        /// <summary>
        /// Left empty, so holiday acks never update TUNNEL_CMD. They are cleared through
        /// AckTimePriHandler instead.
        /// </summary>
        public override void updateCmdAckTypeByEtm(AckType ack, long etm)
        {
            
        }

        /// <summary>
        /// The pack type.
        /// </summary>
        public override PackageType packType
        {
            get
            {
                return PackageType.HolidayCmd;
            }
        }
    }
}
