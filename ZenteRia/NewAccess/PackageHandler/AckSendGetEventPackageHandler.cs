/*
 * Handles the reply to a get-events request. The 5-byte reply is a status byte followed by a
 * 32-bit event count. Status 0 reports failure. A positive count answering a device-event sync
 * request posts progress and makes a SendEventPackage with that count the client's current send
 * package. A count of zero or less reports that no stored events exist, and a short or missing
 * reply reports NOT_FOUND_DATA.
 */
using ZenteRia.NewAccess.Constant;
using ZenteRia.NewAccess.Model.common;
using ZenteRia.NewAccess.Package.Send;
using System;
using System.Collections.Generic;
using System.Web;

namespace ZenteRia.NewAccess.PackageHandler
{
    /// <summary>
    /// 发送获取事件包应答处理
    /// </summary>
    public class AckSendGetEventPackageHandler:HandlerBase
    {
        protected override int packageLength => 5;

        protected override void doHandleData(Package.ReceivePackageData package, List<Dto.ReceiveDataItem> dataList)
        {
            var data = itemsToBytesList(dataList);
            ClientMsgModel model = null;
            //返回事件数量 等待事件上传
            if (data != null && data.Count >= 1 && data[0].Length >= 5)
            {
                // BitConverter reads bytes 1 to 4 in the machine's byte order; for example, 05 00
                // 00 00 gives 5 on a little-endian host.
                var count = BitConverter.ToInt32(data[0], 1);
                // The count is read first, but a failed status returns before the count is used.
                if (data[0][0] == 0)
                {
                    model = new ClientMsgModel(Model.common.EnumClientMsgType.CMD_FINISHED);
                    model.msg = "执行失败，请重试！";
                    postMessageToClient(package, model);
                    return;
                }
                if (count > 0)
                {
                    // A positive count for any other command or business posts nothing and leaves
                    // the send package unchanged.
                    if (package.responsiveForCmd is SendGetEventPackage)//设备发送确认信息 发起上传事件
                    {
                        var se = (SendGetEventPackage)package.responsiveForCmd;
                        if (se.mapToBus == Package.Business.PackageMapBusEnum.SyncDevEventsCmd)//同步设备事件
                        {
                            model = new ClientMsgModel(Model.common.EnumClientMsgType.CMD_BEGIN_UNLOCK);
                            model.businessType = 99;
                            model.Maximum = count;
                            model.msg = $"通道索引：{package.tunnelIndex} 指令已执行, 等待库存事件上传中... ";
                            postMessageToClient(package, model);

                            // The event package copies the request's message, emt, mapping,
                            // communication mode and target tunnel, and records the count reported
                            // by the device.
                            SendEventPackage send = new SendEventPackage(se.message, se.message.getEmt());
                            send.mapToBus = se.mapToBus;
                            send.communicationMode = se.communicationMode;
                            send.header.targetTunnelIndex=se.header.targetTunnelIndex;
                            send.eventCount = count;
                            package.client.currentSendPackage = send;
                        }
                    }
                }
                else
                {
                    model = new ClientMsgModel(Model.common.EnumClientMsgType.CMD_FINISHED);
                    model.msg = "没有库存事件需要上传！";
                    postMessageToClient(package, model);
                }
            }
            else
            {
                model = new ClientMsgModel(Model.common.EnumClientMsgType.NOT_FOUND_DATA);
                model.msg = "没有库存事件需要上传！";
                postMessageToClient(package, model);
            }
        }
 
    }
}
