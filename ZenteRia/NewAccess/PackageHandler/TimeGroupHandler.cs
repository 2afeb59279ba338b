/*
 * Handles the reply that carries a tunnel's time groups, which may arrive over several packages.
 * Each item whose first byte is 0xA3 becomes a TimeGroup, and other items are dropped. On the last
 * package, the pending time-group CRC for this tunnel is taken from the base's shared
 * deviceTunnelMapCrc list, applied and removed. The groups from every package, final or not, are
 * then added for the tunnel, and the result of that add is acknowledged.
 */
using SysaniaCommon;
using ZenteRia.Model.Event;
using ZenteRia.NewAccess.Dto;
using ZenteRia.NewAccess.Model;
using ZenteRia.NewAccess.Model.common;
using ZenteRia.NewAccess.Package;
using ZenteRia.NewAccess.Package.Send;
using ZenteRia.NewAccess.Service;
using System;
using System.Collections.Generic;

namespace ZenteRia.NewAccess.PackageHandler
{
    /// <summary>
    /// 应答：同步时间组
    /// </summary>
    public class TimeGroupHandler : HandlerBase
    {
        protected override int packageLength
        {
            get
            {
                return 32;
            }
        }
        protected override void doHandleData(ReceivePackageData package, List<ReceiveDataItem> dataList)
        {
            var list = this.itemsToBytesList(dataList);
            List<TimeGroup> timeGroups = new List<TimeGroup>();
            foreach (var resultData in list)
            {
                if (resultData[0] == 0xA3)
                {
                    TimeGroup timeGroup = new TimeGroup(resultData);
                    timeGroups.Add(timeGroup);
                }
            }
            // currentPackage equal to totalPackage marks the final package, for example 3 of 3;
            // earlier packages skip the CRC step.
            if (package.currentPackage == package.totalPackage)
            {
                if (deviceTunnelMapCrc.Count > 0)
                {
                    var crc = deviceTunnelMapCrc.Find((obj) =>
                    {
                        return obj.crcType == NewAccessCRCEnumType.TimeGroup && obj.tunnelId == package.tunnelId;
                    });
                    if (crc != null)
                    {
                        updateTimeCrc(package.tunnelId, BitConverter.ToUInt32(crc.CrcValues, 0));
                        // Removing the entry keeps the same CRC from being applied again by a
                        // later final package.
                        deviceTunnelMapCrc.Remove(crc);
                    }
                }
            }
            bool result = AccessTunnelTimeGroupService.Instance.addTimeGroup(package.tunnelId, timeGroups);
            if (result)
            {
                // Acknowledged with 1 on success or 0 on failure, each followed by four zero
                // bytes.
                ackCrc(package, 1, new byte[4]);
            }
            else
            {
                ackCrc(package, 0, new byte[4]);
            }

        }
    }
}
