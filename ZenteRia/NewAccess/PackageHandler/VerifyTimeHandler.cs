/*
 * Checks the time CRC that a device reports for a tunnel against the stored timeCrc. A valid reply
 * is one item of exactly 4 bytes, read as a UInt32 in host byte order. On a mismatch the tunnel's
 * time groups, schedules and holidays are deleted and the device CRC is queued as a TimeGroup
 * entry. The ack then carries payload 0x00, and 0x01 on a match, both with status 1.
 */
using SysaniaCommon;
using ZenteRia.NewAccess.Dto;
using ZenteRia.NewAccess.Model;
using ZenteRia.NewAccess.Package;
using ZenteRia.NewAccess.Service;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace ZenteRia.NewAccess.PackageHandler
{
    /// <summary>
    /// Compares the time CRC reported by the device with the stored one.
    /// </summary>
    public class VerifyTimeHandler : HandlerBase
    {
        protected override int packageLength
        {
            get
            {
                return 4;
            }
        }
        protected override void doHandleData(ReceivePackageData package, List<ReceiveDataItem> dataList)
        {
            var timeCrc = this.itemsToBytesList(dataList);
            // For example, two items, or one item of 3 bytes, fail this test and go to the error
            // branch.
            if (timeCrc.Count == 1 && timeCrc[0].Length == packageLength)
            {
                var crc = BitConverter.ToUInt32(timeCrc[0], 0);
                // The tunnel is looked up by package.deviceId, while the deletes below all use
                // package.tunnelId.
                var devTunnel = AccessTunnelService.Instance.getTunelByDeviceIdAndTunnelId(package.deviceId, package.tunnelIndex);
                if (devTunnel != null)
                {
                    // On a mismatch, time groups, schedules and holidays for the tunnel are
                    // cleared. The CRC is queued once so TimeGroupHandler can save it on the last
                    // packet.
                    if (crc != devTunnel.timeCrc)
                    {
                        Logger.Debug("时段校验不通过，需要重新同步时段");
                        AccessTunnelTimeGroupService.Instance.deleteByDeviceIDAndTunnel(package.tunnelId);
                        AccessScheduleService.Instance.deleteAllByTuunnelId(package.tunnelId);
                        AccessHolidayService.Instance.deleteAllByTuunnelId(package.tunnelId);
                        // An existing TimeGroup entry for the tunnel blocks the add, so the first
                        // queued CRC survives later mismatches until TimeGroupHandler removes it.
                        if (!deviceTunnelMapCrc.Any((obj) => { return obj.tunnelId == package.tunnelId && obj.crcType == NewAccessCRCEnumType.TimeGroup; }))
                        {
                            deviceTunnelMapCrc.Add(new NewAccessCRC()
                            {
                                tunnelId = package.tunnelId,
                                tunnelIndex = package.tunnelIndex,
                                CrcValues = BitConverter.GetBytes(crc),
                                crcType = NewAccessCRCEnumType.TimeGroup
                            });
                        }
                        ackCrc(package, 1, new byte[1]);
                        return;
                    }
                    ackCrc(package, 1, new byte[] { 0x01 });
                    return;
                }
                // Neither of these failure paths sends an ack.
                Logger.Error("时段找不到对应的通道！");
            }
            else
            {
               
                // Unlike VerifyPriHandler, a malformed reply posts no client message here.
                Logger.Error("验证时段失败");
            }
        }
    }
}
