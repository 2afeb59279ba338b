/*
 * Stores the combination records a device uploads for a tunnel and acknowledges the upload. Only
 * 256-byte records starting with 0xa8 are kept. On the last packet of a transfer, the matching
 * combination CRC entry is taken out of the shared deviceTunnelMapCrc list and saved as the
 * tunnel's priority CRC.
 */
using ZenteRia.NewAccess.Dto;
using ZenteRia.NewAccess.Model;
using ZenteRia.NewAccess.Package;
using ZenteRia.NewAccess.Service;
using System;
using System.Collections.Generic;

namespace ZenteRia.NewAccess.PackageHandler
{
    public class ComboHandler : HandlerBase
    {
        protected override int packageLength
        {
            get { return 256; }
        }

        protected override void doHandleData(ReceivePackageData package, List<ReceiveDataItem> dataList)
        {
            var bytes = itemsToBytesList(dataList);

            var list = new List<ComboInfo>();

            foreach (var item in bytes)
            {
                if (item[0] == 0xa8)
                {
                    var ci = new ComboInfo(item);
                    list.Add(ci);
                }
            }
            //处理接收crc

            if (package.currentPackage == package.totalPackage && deviceTunnelMapCrc.Count>0)
            {
                
                // Only the first CrcComBo entry for this tunnel is used. Its first four bytes
                // become the CRC, and the entry is then removed from the shared list.
                var context = deviceTunnelMapCrc.Find(obj => obj.crcType == NewAccessCRCEnumType.CrcComBo && obj.tunnelId == package.tunnelId);
                if (context != null)
                {
                    updatePriCrc(package.tunnelId, BitConverter.ToUInt32(context.CrcValues, 0));

                    deviceTunnelMapCrc.Remove(context);
                }
               
            }
            // The ack carries status 1 or 0 followed by four zero bytes, and the pending
            // DEL_ALL_COMB request is cleared either way.
            if (AccessComboService.Instance.AddCombo(package.tunnelId, list))
            {
                ackCrc(package, 1, new byte[4]);
            }
            else
            {
                ackCrc(package, 0, new byte[4]);
            }

            
            AccessTunnelRequestService.Instance.clearRequest(package.tunnelId, Constant.DeviceRequestType.DEL_ALL_COMB);
        }
    }
}
