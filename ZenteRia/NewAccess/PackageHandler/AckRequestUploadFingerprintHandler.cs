/*
 * Handles the device's reply to a fingerprint request, branching on the command it answers
 * (responsiveForCmd). After an enroll request it posts a waiting message and makes a
 * SendUploadFingerPackage the client's current send package. After a get-finger request for the
 * device fingerprint sync, it either reports that there is no data and advances to the next
 * instruction, or queues an upload package for that person. Replies that fall through post a null
 * model when a byte is zero, and are logged.
 */
using SysaniaCommon;
using ZenteRia.NewAccess.Constant;
using ZenteRia.NewAccess.Model.common;
using ZenteRia.NewAccess.Package;
using ZenteRia.NewAccess.Package.Business;
using ZenteRia.NewAccess.Package.Send;
using System;
using System.Collections.Generic;

namespace ZenteRia.NewAccess.PackageHandler
{
    /// <summary>
    /// 设备请求上传指纹应答包
    /// </summary>
    public class AckRequestUploadFingerprintHandler: HandlerBase
    {
        /// <summary>
        /// Two reply bytes are expected; a zero in either one is treated as no data below.
        /// </summary>
        protected override int packageLength => 2;

        protected override void doHandleData(ReceivePackageData package, List<Dto.ReceiveDataItem> dataList)
        {
            var data = itemsToBytesList(dataList);
            //请求录入指纹应答包
            if(package.responsiveForCmd is SendRequestInputFinger)
            {
                //应发送上传指纹包，等待设备输入
                var model = new ClientMsgModel(Model.common.EnumClientMsgType.CMD_BEGIN_UNLOCK);
                model.businessType = 99;
                model.Maximum = 60;
                model.msg = $"通道索引：{package.tunnelIndex} 指令已执行, 等待指纹录入... ";
                postMessageToClient(package, model);

                var reqInput = (SendRequestInputFinger)package.responsiveForCmd;
      
                // The upload package reuses the enroll request's message and emt.
                SendUploadFingerPackage s = new SendUploadFingerPackage(reqInput.message, reqInput.message.getEmt());
                s.header.targetTunnelIndex = reqInput.header.targetTunnelIndex;//定位目标通道回复
                package.client.currentSendPackage = s;
                // Returning here skips the check below, so the bytes of an enroll reply are never
                // inspected.
                return;
            }
            else if(package.responsiveForCmd is SendRequestGetFinger)//请求获取指纹
            {
                var reqGet = (SendRequestGetFinger)package.responsiveForCmd;
            

                if (reqGet.mapToBus == PackageMapBusEnum.SyncDevFGCmd)
                {
                    Logger.Debug(string.Format($"接收请求上传指纹应答包{BitConverter.ToString(data[0])}", package.tunnelIndex));
                    var model = new ClientMsgModel(Model.common.EnumClientMsgType.CMD_BEGIN_UNLOCK);
                    model.businessType = 103;
                    if (data != null && data.Count > 0)
                    {
                        // A zero in either byte means that person wi has nothing to upload; for
                        // example, bytes 01 00 take this branch.
                        if (data[0][0] == 0x00 || data[0][1] == 0x00)
                        {
                            model.msg = $"该人员编号：{reqGet.wi} 没有指纹数据要上传...";

                            // sendNextInstruction(true) advances the client's queue, and the
                            // instruction it returns decides whether the sync counts as finished.
                            var next= package.client.sendNextInstruction(true);//发送下一条需要发送的指令 
                            // If the next instruction is another sync get-finger request, the
                            // model keeps businessType 103 and the no-data message and is posted
                            // below.
                            if(next!=null&&next is SendRequestGetFinger)//是请求发送指纹
                            {
                                // The next request belongs to another business, so the sync is
                                // treated as done. It posts the completion message and returns.
                                if(((SendRequestGetFinger)next).mapToBus!=PackageMapBusEnum.SyncDevFGCmd)
                                {
                                    model.businessType = 1999;
                                    model.CurrentValue = 1000000;
                                    model.msg = $"同步设备指纹信息已完成，发送非同步指纹业务包";
                                    postMessageToClient(package, model);
                                    return;
                                }
                            }
                            else
                            {
                                // When there is no next instruction, or it is not a get-finger
                                // request, the sync is marked done with businessType 1999 and
                                // CurrentValue 1000000.
                                model.businessType = 1999;
                                model.CurrentValue = 1000000;
                                model.msg = $"同步设备指纹信息已完成，发送非请求上传指纹包";
                            }
                            
                        }
                        else
                        {
                            model.msg = $"等待上传人员编号：{reqGet.wi} 的指纹数据...";
                            //请求连接服务器上传
                            SendUploadFingerPackage s = new SendUploadFingerPackage(reqGet.message, reqGet.etm);
                            s.wi = reqGet.wi;
                            s.mapToBus = reqGet.mapToBus;
                            s.header.targetTunnelIndex = reqGet.header.targetTunnelIndex;//定位目标通道回复
                            package.client.currentSendPackage = s;
                        }
                        postMessageToClient(package, model);
                    }
                    // The sync branch always returns. The code below is reached only for
                    // get-finger requests with another mapToBus and for other commands.
                    return;
                }
                else
                {
                    Logger.Debug($"接收请求上传指纹应答包非 同步指纹业务应答");
                }
            }

            //失败包 
            if ((data != null && data.Count > 0))
            {
                // A zero byte posts a null model to the client; a non-zero reply is only logged.
                if (data[0][0] == 0x00|| data[0][1] == 0x00)
                {
                    postMessageToClient(package, null);
                }
            }

            Logger.Debug(string.Format($"接收请求上传指纹应答包{BitConverter.ToString(data[0])}", package.tunnelIndex));
        }
    }
}
