/*
 * Handles the 6-byte heartbeat from a device link. doHandleData stores the first four bytes as the
 * device status and broadcasts a time sync when the link bit for this client's source tunnel is
 * clear. It then marks the tunnel online and informs the client. Last, it publishes a door event
 * built from the heartbeat byte for the package's door. Events go out through the shared
 * EventAggregator GenerateEvent rather than by direct calls to their receivers.
 */
using SysaniaCommon;
using SysaniaCommon.Events;
using ZenteRia.Events;
using ZenteRia.Model.Event;
using ZenteRia.NewAccess.Constant;
using ZenteRia.NewAccess.Dto;
using ZenteRia.NewAccess.Model.common;
using ZenteRia.NewAccess.Service;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ZenteRia.NewAccess.PackageHandler
{
    public class KeepLinkHandler : HandlerBase
    {
        protected override int packageLength
        {
            get
            {
                return 6;
            }
        }

        /// <summary>
        /// Called only from updateDevTunnelOnlineState, and only with a non-empty list.
        /// </summary>
        private void reportEvent(List<ReportEventInfo> list)
        {
            // 通过订阅模式刷新报警视图和实时监控视图
            EventAggregator.Instance.GetEvent<GenerateEvent>().Publish(list);
        }

        protected override void doHandleData(Package.ReceivePackageData package, List<ReceiveDataItem> list)
        {
            var result = itemsToBytesList(list);
            // An empty result skips every step, including the online-state updates. Status is read
            // from bytes 0–3 in the machine's byte order, so the item needs at least 4 bytes. The
            // sync check also needs exactly 6 bytes so that byte 5 holds the link bits.
            if (result.Count >= 1)
            {
                package.client.currentDev.status = BitConverter.ToUInt32(result[0], 0);
                // 发送时间同步广播
                if (result[0].Length == 6 && !currentLinkStatus(package, result[0][5]))
                {
                    // A sync is sent on every heartbeat whose link bit is clear, including every
                    // heartbeat from a tunnel id other than 12, 13 or 14, since currentLinkStatus
                    // returns false for those.
                    Package.Send.SendSyncTime timeBc = new Package.Send.SendSyncTime();
                    sendBroadcastPacket(package.client, timeBc);
                }
                // 刷新其他设备的状态：在线\离线
                updateDeviceStatus(package, result[0]);
                // 更新通道在线状态
                updateDevTunnelOnlineState(package, result[0]);
            }
        }

        /// <summary>
        /// 当前连接状态
        /// </summary>
        /// <param _name="package"></param>
        /// <param _name="connState"></param>
        /// <returns></returns>
        public bool currentLinkStatus(Package.ReceivePackageData package, byte connState)
        {
            bool currentStatus=false;
            // 读头一通过连接状态 read1huart4
            if (package.client.srcTunnelid == 14)
            {
                // Tunnel 14 tests bit 0x01, tunnel 13 tests 0x04 and tunnel 12 tests 0x08. For
                // example, connState 0x05 on tunnel 13 masks to 0x04, which gives true, so no sync
                // is broadcast.
                currentStatus = (byte)(connState & 0x1) > 0 ? true : false;
            }
            // 读头二通过连接状态 read2
            else if (package.client.srcTunnelid == 13)
            {
                currentStatus = (byte)(connState & 0x04) > 0 ? true : false;
            }
            // 读头三通过连接状态 read3
            else if (package.client.srcTunnelid == 12)
            {
                currentStatus = (byte)(connState & 0x08) > 0 ? true : false;
            }
            return currentStatus;
        }
        /// <summary>
        /// 更新界面通道列表的在线状态，心跳中OF表示无效上锁具，每个通道的锁具可能不一致需要更新
        /// </summary>
        /// <param name="package"></param>
        /// <param name="devState"></param>
        public void updateDevTunnelOnlineState(Package.ReceivePackageData package, byte[] devState)
        {
            Logger.Debug(string.Format("通道：{0} 上报心跳状态：{1}", package.tunnelIndex, BitConverter.ToString(devState)));
            List<ReportEventInfo> reportList = new List<ReportEventInfo>() ;
            // Door numbers are 1-based: door 1 reads heartbeat byte 0 and door 2 reads byte 1, so
            // doorIndex must not exceed devState.Length. A door number of 0 or less publishes
            // nothing.
            var doorIndex = package.getDevDoorNum();
            if (doorIndex > 0)
            {
                var reportRes = ReportInfoFactory.Instance.generateEventByLinkData(package.client.currentDev, devState[doorIndex - 1], doorIndex);
                // A null result ends the method before anything is published.
                if (reportRes == null)
                {
                    Logger.Debug(string.Format("心跳包解析失败 "));
                    return;
                }
                reportRes.packgageType = package.packageType;
                if (reportRes != null)
                {
                    Logger.Debug(string.Format("当前心跳中上锁具：{0}  上报状态报事件：{1} , ", reportRes.evt.Owner, reportRes.sysaniaEvent.eventName));
                    reportList.Add(reportRes);
                }
            }

            // The list holds at most one entry, so publishing happens only when the door lookup
            // produced an event.
            if (reportList != null && reportList.Count > 0)
            {
                reportEvent(reportList);
            }
        }

        /// <summary>
        /// 更新设备的状态：在线\离线
        /// </summary>
        public void updateDeviceStatus(Package.ReceivePackageData package, byte[] lockerState)
        {
            // The message payload t is set only when the tunnel index is found below; otherwise
            // the message is never posted.
            ClientMsgModel dependInfo = new ClientMsgModel(Model.common.EnumClientMsgType.NewAccessIMonitBusiness);
            // 该设备在线状态
            AccessTunnelService.Instance.updateTunnelOnLineSign(package.client.currentDev.di, package.tunnelIndex, 1);
            // 更新通道ID缓存

            package.client.tunnelIndexDicvalid.updateValueByKey(package.tunnelIndex, package.tunnelId);
            // When nothing matches, FirstOrDefault returns the default element, whose numeric Key
            // is 0. Testing Key > 0 therefore serves as the found check, and an entry really keyed
            // 0 is also skipped.
            var validDevice = package.client.tunelIndexDic.FirstOrDefault((temp) => { return temp.Key == package.tunnelIndex; });
            if (validDevice.Key > 0)
            {
                dependInfo.t = validDevice;
                postMessageToClient(package, dependInfo);
            }
        }
        // 通知锁的状态
        public void upLinkStates(Package.ReceivePackageData package, byte[] lockerState)
        {
            EventAggregator.Instance.GetEvent<GenerateEvent>().Publish(null);
        }
    }
}
