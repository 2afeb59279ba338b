namespace ZenteRia.NewAccess.PackageHandler
{
    using System.Collections.Generic;

    using SysaniaCommon;

    using ZenteRia.NewAccess.Dto;
    using ZenteRia.NewAccess.Package;
    using ZenteRia.NewAccess.Service;

    /// <summary>
    /// The ack emergency shut handler.
    /// </summary>
    public class AckEmergencyShutHandler : HandlerBase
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
            // Same rule as for emergency open: the ack byte 0x01 stores 1, and anything else
            // stores 0.
            var result  = itemsToBytesList(dataList) ;
            // Any count other than one leaves the stored ack unchanged.
            if (result.Count == 1)
            {
                if (result[0][0] == 0x01)
                {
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
