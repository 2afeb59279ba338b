/*
 * Handles the device's reply to a fingerprint download. A first byte of 1 means success. The
 * handler then looks up the client's unfinishedDatas for this tunnel index: if a transfer stored
 * under key 0x1A is null or not finished, it sends its next part. Otherwise it drops that entry
 * and reports progress through the shared tunnelPriFingerHanderJob, sending FINISHED or RUNNING
 * and counting one task done. With no running job it only posts a null message to the client. Any
 * other first byte is logged as an error.
 */
using SysaniaCommon;
using ZenteRia.Events;
using ZenteRia.NewAccess.Model;
using ZenteRia.NewAccess.Model.common;
using System;
using System.Collections.Generic;
using System.Web;

namespace ZenteRia.NewAccess.PackageHandler
{
    public class AckDownFingerprintHandler : HandlerBase
    {
        /// <summary>
        /// The reply length declared to HandlerBase is 2 bytes, but only the first byte is read
        /// below.
        /// </summary>
        protected override int packageLength => 2;

        /// <summary>
        /// 执行指纹下发应答包
        /// </summary>
        /// <param name="package"></param>
        /// <param name="dataList"></param>
        protected override void doHandleData(Package.ReceivePackageData package, List<Dto.ReceiveDataItem> dataList)
        {
            // This assumes at least one item holding at least one byte; an empty reply throws here
            // before any branch runs.
            Logger.Debug($"指纹下发指令，应答接收：{BitConverter.ToString( dataList[0].dataList[0])}");
            if (dataList[0].dataList[0][0] == 1)
            {
                //如果当前通道
                if (package.client.unfinishedDatas.ContainsKey(package.tunnelIndex))
                {
                    // temp maps a command type byte to the pending multi-part transfer state for
                    // this tunnel index.
                    var temp = package.client.unfinishedDatas[package.tunnelIndex];
                    if (temp.ContainsKey(0x1A))
                    {
                        var ud = temp[0x1A];
                        // A null or unfinished entry goes to the else branch. That branch resends
                        // using the reply type minus 0x80, the same rule by which a PriCmd reply
                        // arrives as PriCmd + 0x80.
                        if (ud != null && ud.isFinished)
                        {
                            // The key is removed first, and the whole tunnel entry goes once it is
                            // empty, so a later reply for this tunnel takes the no-pending branch.
                            temp.Remove(0x1A);
                            if (temp.Count == 0)
                            {
                                package.client.unfinishedDatas.TryRemove(package.tunnelIndex, out temp);
                            }
                            // The job is consulted only when it exists and taskState returns true;
                            // otherwise the reply is forwarded to the client with a null model.
                            if(tunnelPriFingerHanderJob!=null&&tunnelPriFingerHanderJob.taskState())
                            {
                                //判断下发任务是否完成
                                if(tunnelPriFingerHanderJob.currentTunnelTaskIsComplete(package.tunnelId))
                                {
                                    package.client.currentDev.sendSysaniaServerGenericityMsgAndSendWithInt((int)EventClientMsgType.DEV_PRI,(int)EventTipType.FINISHED,package.client.currentDev.di,package.tunnelId,$"设备{package.client.currentDev.deviceName} -> 目标通道索引：{package.tunnelIndex} 权限以及指纹已完成下发",$"设备{package.client.currentDev.deviceName}");
                                }
                                else//未完成当前任务
                                {
                                    package.client.currentDev.sendSysaniaServerGenericityMsgAndSendWithInt((int)EventClientMsgType.DEV_PRI, (int)EventTipType.RUNNING, package.client.currentDev.di, package.tunnelId, $"设备{package.client.currentDev.deviceName} -> 目标通道索引：{package.tunnelIndex} 指纹已下发", $"设备{package.client.currentDev.deviceName}");
                                }

                                // currentTunnelTaskIsComplete is evaluated before
                                // completionOfTask, so the check sees the job state from before
                                // this reply is counted.
                                tunnelPriFingerHanderJob.completionOfTask();
                            }
                            else
                            {
                                Logger.Debug("指纹下发完成，但没有任务在执行中1");
                                postMessageToClient(package,null);
                            }
                         
                        }
                        else
                        {
                            // 对未发送完整数据进行下发
                            package.client.sendUnFinishedData(package.tunnelIndex,(byte)(package.packageType-0x80));
                        }
                    }
                    else
                    {
                        // No pending 0x1A transfer exists, so the reply is treated as a
                        // single-part download and the same job reporting runs.
                        if (tunnelPriFingerHanderJob != null && tunnelPriFingerHanderJob.taskState())
                        {
                            if (tunnelPriFingerHanderJob.currentTunnelTaskIsComplete(package.tunnelId))
                            {
                                package.client.currentDev.sendSysaniaServerGenericityMsgAndSendWithInt((int)EventClientMsgType.DEV_PRI, (int)EventTipType.FINISHED, package.client.currentDev.di, package.tunnelId, $"设备{package.client.currentDev.deviceName} -> 目标通道索引：{package.tunnelIndex} 权限以及指纹已完成下发。", $"设备{package.client.currentDev.deviceName}");
                            }
                            else 
                            {
                                package.client.currentDev.sendSysaniaServerGenericityMsgAndSendWithInt((int)EventClientMsgType.DEV_PRI, (int)EventTipType.RUNNING, package.client.currentDev.di, package.tunnelId, $"设备{package.client.currentDev.deviceName} -> 目标通道索引：{package.tunnelIndex} 指纹已下发。", $"设备{package.client.currentDev.deviceName}");
                            }
                            tunnelPriFingerHanderJob.completionOfTask();
                        }
                        else
                        {
                            Logger.Debug("指纹下发完成，但没有任务在执行中2");
                            postMessageToClient(package, null);
                        }

                    }
                }
                else//该通道未下发过指纹
                {
                    // No pending data is recorded for this tunnel index at all; the reporting is
                    // the same as in the branches above.
                    if (tunnelPriFingerHanderJob != null && tunnelPriFingerHanderJob.taskState())
                    {
                        if (tunnelPriFingerHanderJob.currentTunnelTaskIsComplete(package.tunnelId))
                        {
                            package.client.currentDev.sendSysaniaServerGenericityMsgAndSendWithInt((int)EventClientMsgType.DEV_PRI, (int)EventTipType.FINISHED, package.client.currentDev.di, package.tunnelId, $"设备{package.client.currentDev.deviceName} -> 目标通道索引：{package.tunnelIndex} 权限以及指纹已完成下发。", $"设备{package.client.currentDev.deviceName}");
                        }
                        else
                        {
                            package.client.currentDev.sendSysaniaServerGenericityMsgAndSendWithInt((int)EventClientMsgType.DEV_PRI, (int)EventTipType.RUNNING, package.client.currentDev.di, package.tunnelId, $"设备{package.client.currentDev.deviceName} -> 目标通道索引：{package.tunnelIndex} 指纹已下发。", $"设备{package.client.currentDev.deviceName}");
                        }

                        tunnelPriFingerHanderJob.completionOfTask();
                    }
                    else
                    {
                        Logger.Debug("指纹下发完成，但没有任务在执行中2");
                        postMessageToClient(package, null);
                    }
                }
            }
            else
            {
                // Any first byte other than 1 is only logged; the job state and unfinishedDatas
                // are left unchanged.
                Logger.Error($"指纹下发时设备返回错误应答：{BitConverter.ToString(dataList[0].dataList[0])}");
            }
        }
    }
}
