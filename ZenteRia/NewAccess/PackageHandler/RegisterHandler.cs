/*
 * Handles the device's 1-byte reply to registration. A deviceId of 0 means the device is not yet
 * registered. In that case the physical ID is read from the header and checked against the DEVICE
 * table, and a duplicate-device text is left in package.tmpObj for the client message. Otherwise a
 * non-zero reply byte becomes the client's source tunnel id, and a time sync and then a device
 * query are broadcast, in that order.
 */
using SysaniaCommon;
using ZenteRia.NewAccess.Dto;
using ZenteRia.NewAccess.Model.common;
using ZenteRia.NewAccess.Package;
using ZenteRia.NewAccess.Package.Send;
using System;
using System.Collections.Generic;

namespace ZenteRia.NewAccess.PackageHandler
{
    public class RegisterHandler : HandlerBase
    {
        protected override int packageLength
        {
            get
            {
                return 1;
            }
        }
        protected override void doHandleData(ReceivePackageData package, List<ReceiveDataItem> dataList)
        {
            // id = 0 第一次未注册
            if (package.deviceId == 0)
            {
                // 解析设备物理ID
                if (package.header != null && package.header.Length > 30)
                {
                    // Read from header bytes 13–16 in the machine's byte order; the length check
                    // above keeps this read in range.
                    var devPhyIndex = BitConverter.ToUInt32(package.header, 13);
                    //查找是否已经有这个设备ID
                    var queryDevice = NormeTec.DataBaseRequestHandleCenter.Instance.localRequestDataTable(string.Format("SELECT DNM FROM DEVICE where did = '{0}'", devPhyIndex), null);
                    if (queryDevice != null && queryDevice.Rows.Count > 0)
                    {
                        package.tmpObj = string.Format("重复的设备：{0}", queryDevice.Rows[0]["dnm"].ToString());
                    }
                    else
                    {
                        package.tmpObj = string.Format("重复的设备物理ID：{0}", devPhyIndex);
                    }
                }
                // Posted whether or not the header was long enough; with a short header, tmpObj
                // keeps whatever it already held.
                postMessageToClient(package, null);
                return;
            }
            var list = itemsToBytesList(dataList);
            // Exactly one item with a non-zero first byte counts as success. A zero byte or any
            // other item count logs a failure and sends nothing.
            if (list.Count == 1 && list[0][0] != 0)
            {
                package.client.updateSrcTunnelId(list[0][0]);
                SendSyncTime timeBc = new SendSyncTime();
                sendBroadcastPacket(package.client, timeBc);
                SendQueryDevice queryDev = new SendQueryDevice();
                sendBroadcastPacket(package.client, queryDev);
            }
            else
            {
                Logger.Info("注册失败");
            }
        }
    }
}
