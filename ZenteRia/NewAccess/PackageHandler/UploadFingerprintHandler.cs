/*
 * Receives a fingerprint upload that arrives as two data parts, joins them and stores the print
 * for an employee. handlePackage checks the joined length against 3628 bytes and passes the data
 * on as one item. doHandleData reads a card ID and a finger CRC from the first eight bytes and
 * treats the rest as print data. A card ID of 0xAAAAAAAA means remote enrollment, where the
 * employee comes from the pending upload command; otherwise the employee is found by card or
 * finger ID. After storing, it reports to the client, sends the next queued instruction during a
 * device sync, or continues a running finger-download job.
 */
using SysaniaCommon;
using ZenteRia.Model.Event;
using ZenteRia.NewAccess.Dto;
using ZenteRia.NewAccess.Model;
using ZenteRia.NewAccess.Model.common;
using ZenteRia.NewAccess.Package;
using ZenteRia.NewAccess.Package.Business;
using ZenteRia.NewAccess.Package.Send;
using ZenteRia.NewAccess.Service;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ZenteRia.NewAccess.PackageHandler
{
    public class UploadFingerprintHandler : HandlerBase
    {
        protected override int packageLength
        {
            get
            {
                return 3628;
            }
        }
        protected override void doHandleData(ReceivePackageData package, List<ReceiveDataItem> dataList)
        {
            var list = this.itemsToBytesList(dataList);

            if (list != null)
            {
                AccessFingerDataInfo accessFingerDataInfo = new AccessFingerDataInfo();
                byte[] bWi = new byte[4];
                Array.Copy(list[0], 0, bWi, 0, 4);
                // Bytes 0–3 are reversed before conversion, so on a little-endian machine they are
                // read most significant first: 00 00 01 02 gives 0x102.
                UInt32 cardID = BitConverter.ToUInt32(bWi.Reverse().ToArray(), 0);

                byte[] bFi = new byte[4];
                Array.Copy(list[0], 4, bFi, 0, 4);

                // Bytes 4–7 give the finger CRC, read the same way.
                accessFingerDataInfo.fi = BitConverter.ToUInt32(bFi.Reverse().ToArray(), 0);
                if (cardID == 0xAAAAAAAA)
                {
                    // 远程录入
                    Logger.Debug(string.Format("指纹远程录入 指纹CRC：{0}", accessFingerDataInfo.fi.ToString("x")));
                    // This call sets wi only when the packet answers an upload command whose
                    // employee exists. Otherwise wi keeps the value the new object had, which
                    // decides whether the print is stored below.
                    remoteFingerInputUpHandler(package, accessFingerDataInfo);
                    Logger.Debug(string.Format("当前采集指纹的人员WI：{0}", accessFingerDataInfo.wi));
                    if (accessFingerDataInfo.wi > 0)
                    {
                        // Everything after the 8-byte prefix is print data; a 3628-byte item
                        // leaves 3620 bytes.
                        accessFingerDataInfo.fd = new byte[list[0].Length - 8];
                        Array.Copy(list[0], 8, accessFingerDataInfo.fd, 0, list[0].Length - 8);
                        accessFingerDataInfo.dataType = 0;
                        // Deleting by WI before adding leaves only the new print stored for that
                        // employee.
                        AccessFingerCopyService.Instance.deleteByEmployeeWI(accessFingerDataInfo.wi);
                        AccessFingerCopyService.Instance.addEmployeeFinger(accessFingerDataInfo);
                        ClientMsgModel endInput = new ClientMsgModel(Model.common.EnumClientMsgType.OperationResult);
                        endInput.businessType = 1999;
                        endInput.msg = string.Format("指纹采集完成");
                        // The same 1999 and 1000000 pair is also posted below to mark the end of a
                        // device sync.
                        endInput.CurrentValue = 1000000;
                        postMessageToClient(package, endInput);
                        // 更改权限同步到设备的标志
                        var priList = AccessPriService.Instance.loadListByWI(accessFingerDataInfo.wi);
                        foreach (var pri in priList)
                            AccessPriService.Instance.updatePriModifiedAndAuthorityFromSign(pri.id, 1, 1, accessFingerDataInfo.fi);
                    }
                    // Acknowledged with 1 even when no employee was found and nothing was stored.
                    ackCrc(package, 1, new byte[1]);
                }
                else
                {
                    // When several employees share the card or finger ID, only the first match is
                    // used.
                    var employees = AccessEmployeeService.Instance.selectByCardOrFingerId(cardID, accessFingerDataInfo.fi);
                    if (employees != null && employees.Count >= 1)
                    {
                        accessFingerDataInfo.wi = employees[0].wi;
                        accessFingerDataInfo.fd = new byte[list[0].Length - 8];
                        Array.Copy(list[0], 8, accessFingerDataInfo.fd, 0, list[0].Length - 8);
                        accessFingerDataInfo.dataType = 0;
                        AccessFingerCopyService.Instance.deleteByEmployeeWI(accessFingerDataInfo.wi);
                        AccessFingerCopyService.Instance.addEmployeeFinger(accessFingerDataInfo);
                        // Acknowledged before any client reporting or follow-up send.
                        ackCrc(package, 1, new byte[1]);

                        if (package.responsiveForCmd is SendUploadFingerPackage)
                        {
                            // Also writes the CRC onto the employee named by the upload command,
                            // which may differ from the employee matched by card.
                            remoteFingerInputUpHandler(package, accessFingerDataInfo);
                            var uploadFingerPackage = (SendUploadFingerPackage)package.responsiveForCmd;
                            if (uploadFingerPackage.mapToBus == PackageMapBusEnum.SyncDevFGCmd)
                            {
                                ClientMsgModel msg = new ClientMsgModel(Model.common.EnumClientMsgType.OperationResult);
                                msg.businessType = 103;
                                msg.msg = string.Format("人员编号：{0} 指纹数据已上传", uploadFingerPackage.wi);
                                postMessageToClient(package, msg);
                                // Sends the next queued instruction. Completion is then reported
                                // unless that instruction is a SendRequestGetFinger still mapped
                                // to the sync.
                                var sendNextPackage = package.client.sendNextInstruction(true);

                                if (sendNextPackage != null && sendNextPackage is SendRequestGetFinger)
                                {
                                    var reqGetFinger = (SendRequestGetFinger)sendNextPackage;
                                    if (reqGetFinger.mapToBus != PackageMapBusEnum.SyncDevFGCmd)
                                    {
                                        msg.businessType = 1999;
                                        msg.msg = string.Format("同步设备指纹信息已完成，指纹上传应答后 发送非同步业务指纹包");
                                        msg.CurrentValue = 1000000;
                                        postMessageToClient(package, msg);
                                    }
                                }
                                else
                                {
                                    msg.businessType = 1999;
                                    msg.msg = string.Format("同步设备指纹信息已完成，指纹上传应答后发送非请求上传指纹包");
                                    msg.CurrentValue = 1000000;
                                    postMessageToClient(package, msg);
                                }

                                // A sync upload always returns here, so the download-job check
                                // below runs only for other uploads.
                                return;
                            }
                        }
                        else
                        {
                            Logger.Debug("指纹上传应答中，后端没有发送指纹上传指令");
                        }

                        // A running download job takes over, and the client gets no message.
                        if (tunnelPriFingerHanderJob != null && tunnelPriFingerHanderJob.taskState())
                        {
                            tunnelPriFingerHanderJob.continueSendFingerToDev();
                            return;
                        }
                        Logger.Debug("指纹上传完成 没有指纹下发任务");
                        // With no running job, the client is sent a null message.
                        postMessageToClient(package, null);
                        return;
                    }
                    // No matching employee: acknowledged with 0 and nothing is stored.
                    ackCrc(package, 0, new byte[1]);
                    return;
                }
            }
            else
            {
                ackCrc(package, 0, new byte[1]);
            }
        }

        public override void handlePackage(ReceivePackageData packAgeInfo)
        {
            List<byte[]> dataCollection = packAgeInfo.dataList;
            // A part count other than two is ignored, with no acknowledgement.
            if (dataCollection != null && dataCollection.Count == 2)
            {
                var data = dataCollection[0].Concat(dataCollection[1]).ToArray();
                // Data shorter than 3628 bytes is refused with a 0 acknowledgement; longer data is
                // passed on whole.
                if (data.Length < packageLength)
                {
                    ackCrc(packAgeInfo, 0, new byte[1]);
                    return;
                }
                List<ReceiveDataItem> dataItemList = new List<ReceiveDataItem>();
                var packageCount = this.getPackageCount(data.Length);
                // The joined bytes become a single item carrying the original header, so
                // doHandleData receives one item.
                var dataItem = new ReceiveDataItem();

                List<byte[]> infoData = new List<byte[]>();
                dataItem.headerData = packAgeInfo.header;
                infoData.Add(data);
                dataItem.dataList = infoData;
                dataItemList.Add(dataItem);

                this.doHandleData(packAgeInfo, dataItemList);
            }
        }

        // 远程录入
        public void remoteFingerInputUpHandler(ReceivePackageData package, AccessFingerDataInfo accessFingerDataInfo)
        {
            // Does nothing unless the package answers a SendUploadFingerPackage.
            if (package.responsiveForCmd != null &&
                 package.responsiveForCmd is SendUploadFingerPackage)
            {
                var uploadFgPack = (SendUploadFingerPackage)package.responsiveForCmd;
                var employee = AccessEmployeeService.Instance.getEmployeeByWi(uploadFgPack.wi);
                // If no employee has the command's WI, neither the employee record nor
                // accessFingerDataInfo.wi is changed.
                if (employee != null)
                {
                    employee.fingerId = accessFingerDataInfo.fi;
                    accessFingerDataInfo.wi = employee.wi;
                    PriInfo pri = new PriInfo();
                    pri.wi = employee.wi;
                    pri.cardNo = employee.cardId;
                    pri.fingerCrc = employee.fingerId;
                    AccessEmployeeService.Instance.updateDeviceEmployee(pri);
                }
            }

        }
    }
}
