namespace ZenteRia.NewAccess.PackageHandler
{
    using System.Collections.Generic;

    using SysaniaCommon;

    using ZenteRia.NewAccess.Dto;
    using ZenteRia.NewAccess.Package;
    using ZenteRia.NewAccess.Service;

    /// <summary>
    /// The ack emergency open handler.
    /// </summary>
    public class AckEmergencyOpenHandler : HandlerBase
    {
        #region Properties

        /// <summary>
        /// Gets the package length.
        /// </summary>
        protected override int packageLength => 1;

        #endregion

        #region Methods

        /// <summary>
        /// The do handle data.
        /// </summary>
        /// <param name="package">
        /// The package.
        /// </param>
        /// <param name="dataList">
        /// The data list.
        /// </param>
        protected override void doHandleData(ReceivePackageData package, List<ReceiveDataItem> dataList)
        {
            // The ack carries one byte: 0x01 is stored as ack 1, and any other value is stored as
            // 0.
            var items = itemsToBytesList(dataList);
            // If the item count is not exactly one, nothing is recorded.
            if (items.Count == 1)
            {
                if (items[0][0] == 0x01)
                {
                    // The row is matched by device di, tunnel id and the received package type.
                    AccessTunnelCmdService.Instance.updateTunnelCmdAck(package.client.currentDev.di, package.tunnelId, (byte)package.packageType, 1);
                }
                else
                {
                 
                    AccessTunnelCmdService.Instance.updateTunnelCmdAck(package.client.currentDev.di, package.tunnelId, (byte)package.packageType, 0);

                }
            }
        }

        #endregion
    }
}
