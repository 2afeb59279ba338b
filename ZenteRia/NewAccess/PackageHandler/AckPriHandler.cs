/*
 * Handles replies that carry a privilege CRC. A successful 5-byte reply either sends the next part
 * of an unfinished PriCmd transfer or, once that transfer is complete, passes to updatePriSign.
 * updatePriSign stores the CRC from the reply and then picks the follow-up by reply type. A verify
 * reply clears the CRC request. A PriCmd reply loads the tunnel's filtered privilege rows, queues
 * them on the shared tunnelPriFingerHanderJob and starts it, or, if there are none, clears the
 * modified flag and the PRI request and reports FINISHED.
 */
namespace ZenteRia.NewAccess.PackageHandler
{
    using System.Collections.Generic;
    using System.Linq;

    using SysaniaCommon;

    using ZenteRia.NewAccess.Constant;
    using ZenteRia.NewAccess.Dto;
    using ZenteRia.NewAccess.Package;
    using ZenteRia.NewAccess.Service;
    using ZenteRia.NewAccess.Job;
    using Model.common;
    using Model;
    using Events;
    using System.Collections.Concurrent;

    /// <summary>
    /// 权限数据下发应答包
    /// </summary>
    public class AckPriHandler : HandlerBase
    {
        /// <summary>
        /// Gets the package length.
        /// </summary>
        protected override int packageLength => 5;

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
            // Only a single 5-byte item whose first byte is 0x01 is acted on; any other reply is
            // ignored without a log or a client message.
            if (items.Count == 1 && items[0].Length == 5)
            {
                if (items[0][0] == 0x01)
                {
                    //如果当前通道
                    if (package.client.unfinishedDatas.ContainsKey(package.tunnelIndex))
                    {
                        var temp = package.client.unfinishedDatas[package.tunnelIndex];
                        // Unlike AckTimePriHandler, the pending key here is always PriCmd and is
                        // not derived from the reply type.
                        if (temp.ContainsKey( (byte)PackageType.PriCmd))
                        {

                            //对传输未完成情况处理
                            if (temp[(byte)PackageType.PriCmd].isFinished)
                            {
                                // The finished entry is removed before updatePriSign, so a later
                                // reply for this tunnel finds no pending PriCmd transfer.
                                temp.Remove((byte)PackageType.PriCmd);
                                if (temp.Count == 0)
                                {
                                    package.client.unfinishedDatas.TryRemove(package.tunnelIndex, out temp);
                                }
                                updatePriSign(package, dataList, items);

                            }
                            else
                            {
                                // An unfinished transfer only sends its next part and skips
                                // updatePriSign, so the CRC is stored after the last part is
                                // acknowledged.
                                Logger.Debug($"设备：{package.client.currentDev.deviceName} 通道索引: {package.tunnelIndex} 通道逻辑ID：{package.tunnelId} 包类型：{package.packageType - 0x80} 存在后续未发送的包 继续发送");
                                package.client.sendUnFinishedData(package.tunnelIndex, (byte)(package.packageType - 0x80));
                            }
                        }
                        else
                        {
                            // No pending PriCmd transfer means a single-part send, so the CRC is
                            // stored straight away.
                            updatePriSign(package, dataList, items);
                        }
                       
                    }
                    else
                    {
                        // The tunnel has no pending entries at all, so the reply is handled as
                        // complete.
                        updatePriSign(package, dataList, items);
                    }

                 
                }
            }
        }

        /// <summary>
        /// Reply types are the command type plus 0x80. The CRC in data[0] is stored for every reply
        /// that reaches here; any reply type other than the verify or PriCmd reply does nothing
        /// further.
        /// </summary>
        private void updatePriSign(ReceivePackageData package,List<ReceiveDataItem> dataList,List<byte[]> data)
        {
            updatePriCrcByDataItems(package.tunnelId, data[0]);

            //判断是哪个包对权限数据的修改
            if (package.packageType == (PackageType.VeriyCmd + 0x80))
            {
                AccessTunnelRequestService.Instance.clearRequest(package.tunnelId, DeviceRequestType.CRC);
            }
            else if (package.packageType == (PackageType.PriCmd + 0x80))//通讯程序下发权限
            {
                fingerHandlerJob(package);
            }
}
        /// <summary>
        /// 下发即将下发的指纹集合
        /// </summary>
        /// <param name="package"></param>
        private void fingerHandlerJob(ReceivePackageData package)
        {

            // The appended SQL limits the rows to AUTHORITY_FROM=1 on tunnels joined to a device
            // with ONL=1, LOCK_TYPE 2 or 4, and ON_LINE=1.
            List<PriInfo> items = AccessPriService.Instance.loadListByTunnelId(package.tunnelId, "and AUTHORITY_FROM=1 and TUNNEL_PRI.TUNNEL_ID in(select A.TUNNEL_ID from ACCESS_TUNNEL A inner join DEVICE B ON A.DI = B.DI where B.ONL=1 and A.LOCK_TYPE IN(2,4) and A.ON_LINE = 1)");

            //整体流程控制
            if(items!=null&&items.Count>0)
            {
                Logger.Debug($"权限下发完成，开始处理该通道：{package.client.currentDev.deviceName} ->通道索引：{package.tunnelIndex} 指纹的上传下载");
                package.client.currentDev.sendSysaniaServerGenericityMsgAndSendWithInt((int)EventClientMsgType.DEV_PRI, (int)EventTipType.RUNNING, package.client.currentDev.di, package.tunnelId, $"设备{package.client.currentDev.deviceName} -> 通道逻辑ID：{package.tunnelId} 权限已完成下发 后续需要执行指纹处理任务 数量：{items.Count}", $"设备{package.client.currentDev.deviceName}");
                // Each row is given this client and the current device id before it is queued. All
                // rows are queued before beginDoTask is called once.
                items.ForEach(item =>
                {
                    item.client = package.client;
                    item.devId = package.client.currentDev.di;
                    HandlerBase.tunnelPriFingerHanderJob.addTaskOfT(item);
                });
                TunnelPriFingerHandlerJob.Instance.beginDoTask();
            }
            else
            {
                // With no rows left to process, the tunnel's privilege work ends here: the
                // modified flag is set to 0, the PRI request is cleared and FINISHED is reported.
                AccessPriService.Instance.updatePriModifiedSign(package.tunnelId, 0);
                //清除请求标识
                AccessTunnelRequestService.Instance.clearRequest(package.tunnelId, DeviceRequestType.PRI);
                Logger.Debug($"清除设备：{package.client.currentDev.deviceName} 通道索引: {package.tunnelIndex} 通道逻辑ID：{package.tunnelId} 权限修改标识");
    
                package.client.currentDev.sendSysaniaServerGenericityMsgAndSendWithInt((int)EventClientMsgType.DEV_PRI, (int)EventTipType.FINISHED, package.client.currentDev.di, package.tunnelId, $"设备{package.client.currentDev.deviceName} -> 通道逻辑ID：{package.tunnelId} 权限已完成下发 该设备通道任务完成", $"设备{package.client.currentDev.deviceName}");
            }
        
        }
    }
}
