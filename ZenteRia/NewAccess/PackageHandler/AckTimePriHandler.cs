/*
 * Handles replies to the tunnel time, schedule and holiday downloads, reusing AckPriHandler's
 * length of 5 but replacing its logic. On a successful single 5-byte reply it advances or closes
 * the pending transfer keyed by the reply type minus 0x80. It stores the time CRC only when the
 * reply is for the last package. Whatever the reply status, it then clears the Time, Schedule or
 * Holiday request that matches the reply type.
 */
namespace ZenteRia.NewAccess.PackageHandler
{
    using System.Collections.Generic;

    using SysaniaCommon;

    using ZenteRia.NewAccess.Constant;
    using ZenteRia.NewAccess.Dto;
    using ZenteRia.NewAccess.Package;
    using ZenteRia.NewAccess.Service;

    /// <summary>
    /// Because doHandleData is replaced, none of AckPriHandler's privilege CRC or fingerprint steps
    /// run for these replies.
    /// </summary>
    public class AckTimePriHandler : AckPriHandler
    {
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
            var items = itemsToBytesList(dataList);
            if (items.Count == 1 && items[0].Length == 5)
            {
                if (items[0][0] == 0x01)
                {
                  
                    Logger.Debug($"接收设备权限时段下发应答，设备：{package.client.currentDev.deviceName} 通道索引：{package.tunnelIndex}-> 通道逻辑ID：{package.tunnelId}");

                    //如果当前通道
                    if (package.client.unfinishedDatas.ContainsKey(package.tunnelIndex))
                    {
                        var temp = package.client.unfinishedDatas[package.tunnelIndex];
                        // A pending multi-part transfer of the command this reply answers.
                        if (temp.ContainsKey((byte)(package.packageType - 0x80)))
                        {

                            //对传输未完成情况处理
                            if (temp[(byte)(package.packageType - 0x80)].isFinished)
                            {
                                temp.Remove((byte)(package.packageType - 0x80));
                                if (temp.Count == 0)
                                {
                                    package.client.unfinishedDatas.TryRemove(package.tunnelIndex, out temp);
                                }

                                // The CRC is stored only when currentPackage equals totalPackage;
                                // with totalPackage 3, replies for packages 1 and 2 leave it
                                // unchanged.
                                if (package.currentPackage == package.totalPackage)
                                {
                                    updateTimeCrcByDataItems(package.tunnelId, items[0]);
                                }
                            }
                            else
                            {
                                package.client.sendUnFinishedData(package.tunnelIndex, (byte)(package.packageType - 0x80));
                            }
                        }
                        else if (package.currentPackage == package.totalPackage)
                        {
                            updateTimeCrcByDataItems(package.tunnelId, items[0]);
                        }
                    }
                    else if (package.currentPackage == package.totalPackage)
                    {
                        updateTimeCrcByDataItems(package.tunnelId, items[0]);
                    }
                }
            }

            // This runs even for a short reply or a status other than 0x01, so any reply of these
            // types clears its request; other reply types clear nothing.
            if (package.packageType == (PackageType.TunnelCmd + 0x80))//通讯程序下发时段轮
            {
                AccessTunnelRequestService.Instance.clearRequest(package.tunnelId, DeviceRequestType.Time);
     
            }
            else if (package.packageType == (PackageType.ScheduleCmd + 0x80))
            {
                AccessTunnelRequestService.Instance.clearRequest(package.tunnelId, DeviceRequestType.Schedule);
            }
            else if (package.packageType == (PackageType.HolidayCmd + 0x80))
            {

                AccessTunnelRequestService.Instance.clearRequest(package.tunnelId, DeviceRequestType.Holiday);

            }
        }
    }
}
