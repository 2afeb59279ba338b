/*
 * Delivers fingerprints for queued permissions one at a time: beginDoTask starts an item when none
 * is current, and taskHandler runs beginDoSendPackgeByTask on a Task and blocks for its result.
 * True means either the fingerprint is stored locally, so continueSendFingerToDev sends it at
 * once, or it was requested from a device that holds it, so a one-minute timer starts. False drops
 * the item and moves on. completionOfTask marks the permission, stops the timer and triggers the
 * next item, while a timer expiry runs resetTaskState, which drops the item and all queued items
 * on its tunnel. Each step reads the current PriInfo from seriaTask.task.AsyncState.
 */
using SysaniaCommon;
using SysaniaCommon.Timing;
using ZenteRia.NewAccess.Model;
using ZenteRia.NewAccess.Network;
using ZenteRia.NewAccess.Package.Send;
using ZenteRia.NewAccess.Service;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Timers;
using static SysaniaCommon.CommonHandler;

namespace ZenteRia.NewAccess.Job
{
    /// <summary>
    ///  任务处理器
    /// </summary>
    public class TunnelPriFingerHandlerJob
    {
        /// <summary>
        /// Holds the pending PriInfo queue, the isProcessing flag and the running Task, whose
        /// AsyncState is the permission being handled; most methods here read or clear that Task.
        /// </summary>
        private TimingSerializeTask<PriInfo> seriaTask;

        /// <summary>
        /// Bumped once per handled item and repeated in every log and upper-host message until the
        /// next item starts, so all messages about one permission share an id.
        /// </summary>
        public volatile int TaskId;

        /// <summary>
        /// Shared instance; each constructed object still owns its own queue and timer.
        /// </summary>
        public static TunnelPriFingerHandlerJob Instance = new TunnelPriFingerHandlerJob();

        public TunnelPriFingerHandlerJob()
        {
            // The queue and timer must both exist before any method runs, because nearly every
            // method dereferences seriaTask or timer without a null check.
            seriaTask = new TimingSerializeTask<PriInfo>();
            seriaTask.TaskHandler += taskHandler;
            initTimer();
        }

        #region 任务处理逻辑
        /// <summary>
        /// 子任务执行方法
        /// </summary>
        /// <param name="priInfo"></param>
        public void taskHandler(PriInfo priInfo, Action<int, int> continueHandlerFun)
        {
            // The pre-increment gives this item a new id before any other message is written for
            // it.
            Logger.Debug(string.Format("定时器事件 执行任务ID： {0} 请求指纹上传--------------------------------------------------", ++this.TaskId));
            // Only value 1 is processed; for any other value the method returns without touching
            // the task, the timer or the queue.
            if (priInfo.isAddOrUpload == 1)
            {
                // 添加或重新上传修改标记的权限
                //1步骤

                seriaTask.task = Task.Factory.StartNew(beginDoSendPackgeByTask, priInfo);

                //等待该方法执行
                //异步转成同步
                Logger.Debug(string.Format("定时器 任务ID： {0} 等待 请求指纹上传指令的 下发--------------------------------------------------", this.TaskId));

                // Blocks this handler's thread until the request step finishes, so Result below is
                // already available; an exception in that step would surface here wrapped in an
                // AggregateException.
                seriaTask.task.Wait();

                //根据返回值（bool）判断是否开启定时器超时功能  
                if (seriaTask.task.Result == true)
                {
                    // Set by beginDoSendPackgeByTask when a local copy exists; then no request
                    // went to a device, so there is nothing to wait for and the fingerprint is
                    // sent immediately.
                    if (priInfo.fingerprintInDB)
                    {
                        // 请求上传时 发现 库里存在该指纹则直接触发上传结束方法
                        continueSendFingerToDev();
                    }
                    else
                    {
                        // 如果不是  执行指纹上传后 再开启定时器

                        Logger.Debug(string.Format("定时器 任务ID： {0} 请求指纹上传指令下发完成 开始计时--------------------------------------------------", this.TaskId));
                        // 这里需要开启 定时器
                        resetSubTaskTimer();
                    }
                }
                else if (seriaTask.task.Result == false)
                {
                    // Cleared before the next item is triggered so the failed permission is no
                    // longer reported as current by getCurrentTaskPriInfo or completionOfTask.
                    seriaTask.task = null;


                    // When no queued item shares this tunnel, the check also resets the tunnel's
                    // modified sign and clears its sync request, and the upper host gets code 4
                    // saying the tunnel's permissions are done.
                    if (currentTunnelTaskIsComplete(priInfo.tunnelId))
                    {
                        //告诉服务器  下发成功  
                        NetworkClient client = priInfo.client as NetworkClient;
                        // 给上位机返回
                        client.currentDev.sendSysaniaServerGenericityMsgAndSendWithInt(61, 4, client.currentDev.di, priInfo.tunnelId,
                                    string.Format("任务ID：{0} -> 设备{1} 通道逻辑ID：{2} 权限已完成下发 人员：{3} 没有找到指纹的来源设备", TaskId, client.currentDev.deviceName, priInfo.tunnelId, priInfo.wi), "设备->" + client.currentDev.deviceName);
                    }


                    // 反之执行下一个权限
                    proNextTask();
                }
            }
        }
        #endregion

        #region 计时器初始化方法

        /// <summary>
        /// 执行时间为1分钟
        /// </summary>
        private int taskExecutionTimeMS = 60000;

        /// <summary>
        /// AutoReset is false, so each Start arms a single 60000 ms timeout that resetTaskState
        /// handles.
        /// </summary>
        private void initTimer()
        {
            timer = new Timer();
            // Without this the timer would keep firing every minute after the first timeout,
            // resetting whatever item had become current by then.
            timer.AutoReset = false;
            timer.Interval = taskExecutionTimeMS;
            // With no SynchronizingObject, Elapsed runs on a thread-pool thread, so resetTaskState
            // can run alongside the send and completion calls.
            timer.Elapsed += (sender, e) =>
            {
                Logger.Debug(string.Format("任务ID： {0} 执行超时 ，执行清除操作", this.TaskId));
                resetTaskState();
                return;
            };

        }
        #endregion

        #region private method   
        /// <summary>
        /// 重置子任务计时器
        /// </summary>
        private void resetSubTaskTimer()
        {
            // Stopping first makes the countdown restart from the full interval instead of
            // continuing an earlier one.
            timer.Stop();
            timer.Start();
        }

        /// <summary>
        /// Called by completionOfTask so that a pending timeout cannot fire against the next item.
        /// </summary>
        public void stopSubTaskTimer()
        {
            timer.Stop();
        }
        /// <summary>
        /// 子任务对象
        /// </summary>
        private Timer timer; // 发送指纹执行的定时器

        /// <summary>
        /// 判断 是否继续下发指纹  <para></para>
        /// 返回 true 则继续下发指纹   false 则直接进行下个任务的执行
        /// </summary>
        /// <param name="taskObj"></param>
        /// <returns></returns>
        private bool beginDoSendPackgeByTask(object taskObj)
        {
            // The state object given to StartNew, which also stays reachable as
            // seriaTask.task.AsyncState for the later steps.
            PriInfo task = taskObj as PriInfo;

            // Only the first stored record's fd is checked below.
            List<AccessFingerDataInfo> listFd = AccessFingerCopyService.Instance.loadListByEmployeeWI(task.wi);

            // Example: one record whose fd has length 0 fails this test, and the search moves on
            // to permissions held on devices.
            if (listFd != null && listFd.Count >= 1 && listFd[0].fd != null && listFd[0].fd.Length > 0)
            {
                task.fingerprintInDB = true;

                NetworkClient currentClient = task.client as NetworkClient;

                Logger.Debug(string.Format("任务ID：{0} ->不发送指纹上传指令：人员编号：{1} 设备：{2} ---------", TaskId, task.wi, currentClient.currentDev.deviceName));

                //给前端返回提示信息->指纹在原服务器数据库中存在 不发送指纹上传指令
                // 给上位机返回

                currentClient.currentDev.sendSysaniaServerGenericityMsgAndSendWithInt(61, 0, task.devId, task.tunnelId, string.Format("任务ID：{0} ->不发送请求上传指纹指令 设备{1} -> 人员：{2} 后续直接执行指纹下发指令！", TaskId, currentClient.currentDev.deviceName, task.wi), "设备" + currentClient.currentDev.deviceName);

                // True here means the fingerprint is ready locally, not that any package was sent.
                return true;
            }
            // 从内存中找 权限的isAddOrUpload 为0 或者2时 而且 该权限的指纹里的 fingerCrc不为0 则请求该指纹
            List<PriInfo> listPr = AccessPriService.Instance.loadListByWI(task.wi);

            // A null list skips the device search and ends at the final return false.
            if (listPr != null)
            {
                // Picks the first permission for this person that is marked 0 or 2 and has a
                // nonzero fingerCrc. Example: for [{1, crc 5}, {2, crc 0}, {0, crc 77}] it chooses
                // the third entry, whose tunnel becomes the fingerprint source.
                PriInfo priInfoFromDev = listPr.Find(obj => { return (obj.isAddOrUpload == 0 || obj.isAddOrUpload == 2) && obj.fingerCrc != 0; });
                NetworkClient client = task.client as NetworkClient;

                //此处等待指纹上传响应
                if (priInfoFromDev != null)
                {
                    // The request names the person and the source tunnel, not the tunnel that is
                    // receiving the permission.
                    SendRequestGetFinger packageRequestGetFinger = new SendRequestGetFinger(task.wi, priInfoFromDev.tunnelId, SysaniaCommon.CommonHandler.DateTimeTolong(DateTime.Now));

                    // 判断是否该设备包含指纹的通道
                    if (client != null)
                    {
                        // tunelIndexDic maps a tunnel index (key) to a tunnel id (value), so this
                        // tests whether the source tunnel sits on this same client.
                        if (client.tunelIndexDic.ContainsValue(priInfoFromDev.tunnelId))
                        {
                            //  如果当前权限是在该设备上  则发送到该设备的权限指令
                            packageRequestGetFinger.header.targetTunnelIndex = client.tunelIndexDic.First(item => { return item.Value == priInfoFromDev.tunnelId; }).Key;


                            // The index was just looked up by value; it is the key whose value
                            // equals the source tunnel id.
                            Logger.Debug(string.Format("任务ID：{0} ->开始处理人员权限指纹上传任务：WI：{1} 设备：{2} 目标通道：{3} 指令：{4}", TaskId, task.wi, client.currentDev.deviceName, packageRequestGetFinger.header.targetTunnelIndex, packageRequestGetFinger.packageName));
                            // 给上位机返回

                            client.currentDev.sendSysaniaServerGenericityMsgAndSendWithInt(61, 0, client.currentDev.di, packageRequestGetFinger.tunnelId, string.Format("任务ID：{0} ->发送请求指纹上传 设备{1} -> 目标通道索引：{2} 人员：{3} 该请求指令有可能尚未发送（在指令发送队列中）", TaskId, client.currentDev.deviceName, packageRequestGetFinger.header.targetTunnelIndex, task.wi), " 设备" + client.currentDev.deviceName);

                            // The send result becomes the step result; as the message says, true
                            // may mean only that the request was queued.
                            return client.sendData(packageRequestGetFinger);
                        }
                        else
                        {
                            // For a source tunnel on another client, the package is passed with
                            // the tunnel id to the device's sendBasckPackageByTunnelId delegate,
                            // and targetTunnelIndex stays as the package was built.
                            if ((client as NetworkClient).currentDev.sendBasckPackageByTunnelId != null)
                            {
                                Logger.Debug(string.Format("任务ID：{0} ->开始处理人员权限指纹上传任务：WI：{1} 通道ID：{2} 目标通道：{3} 指令：{4}", TaskId, task.wi, priInfoFromDev.tunnelId, packageRequestGetFinger.header.targetTunnelIndex, packageRequestGetFinger.packageName));
                                // 给上位机返回

                                client.currentDev.sendSysaniaServerGenericityMsgAndSendWithInt(61, 0, client.currentDev.di, packageRequestGetFinger.tunnelId, string.Format("任务ID：{0} ->发送请求指纹上传 到 通道ID：{1} 所在设备 -> 目标通道索引：{2} 人员：{3} 该请求指令有可能尚未发送（在指令发送队列中）", TaskId, priInfoFromDev.tunnelId, packageRequestGetFinger.header.targetTunnelIndex, task.wi), "设备 " + client.currentDev);

                                return client.currentDev.sendBasckPackageByTunnelId(priInfoFromDev.tunnelId, packageRequestGetFinger);
                            }
                            else
                            {
                                Logger.Debug(string.Format("任务ID：{0} ->权限下发 请求上传指纹指令 发送失败：WI：{1} 通道ID：{2} 目标通道：{3} 指令：{4}", TaskId, task.wi, priInfoFromDev.tunnelId, packageRequestGetFinger.header.targetTunnelIndex, packageRequestGetFinger.packageName));

                                // With no delegate the request cannot be routed, and taskHandler
                                // treats the item as failed.
                                return false;
                            }
                        }
                    }

                }
                else
                {
                    // 给上位机返回
                    client.currentDev.sendSysaniaServerGenericityMsgAndSendWithInt(61, 0, client.currentDev.di, task.tunnelId, string.Format("任务ID：{0} -> 请求上传指纹指令 发送失败 设备{1} 人员：{2} 没有找到指纹的来源设备 ", TaskId, client.currentDev.deviceName, task.wi), "设备" + client.currentDev.deviceName);
                    // No permission for this person carries a fingerprint checksum, so there is no
                    // device to ask.
                    Logger.Debug(string.Format("任务ID：{0} ->权限下发 请求上传指纹指令 发送失败：WI：{1} 没有找到该人员指纹的上传设备", TaskId, task.wi));
                }
            }

            // Also reached when a source permission was found but the client is null.
            return false;
        }

        /// <summary>
        /// 人员权限指纹上传完成后 开始处理下发指纹到设备任务
        /// </summary>
        public void continueSendFingerToDev()
        {
            Logger.Debug(string.Format("任务ID：{0} ->人员权限指纹上传完成，开始处理下发指纹任务", TaskId));
            // Proceeds only while an item is current and its request step returned true; from
            // taskHandler the Task has already finished, so Result does not block.
            if (seriaTask.task != null && seriaTask.task.Result == true)
            {
                // The same PriInfo that taskHandler passed to beginDoSendPackgeByTask.
                PriInfo task = (PriInfo)(seriaTask.task.AsyncState);

                // 上传成功后 判断现在发送的指纹指令 是给发送请求指令的设备 还是 给所有发送指令的设备
                SendIssuedByTheFingerprintPackage packageIssuedByTheFingerprint = new SendIssuedByTheFingerprintPackage(task.wi, task.tunnelId, SysaniaCommon.CommonHandler.DateTimeTolong(DateTime.Now));
                NetworkClient client = task.client as NetworkClient;

                // With a null client nothing is sent and the timer is not restarted.
                if (client != null)
                {
                    // The permission's own tunnel must be on this client, since First throws
                    // InvalidOperationException when no entry matches.
                    packageIssuedByTheFingerprint.header.targetTunnelIndex = client.tunelIndexDic.First(item => { return item.Value == task.tunnelId; }).Key; //目标设备通道ID

                    Logger.Debug(string.Format("任务ID：{0} ->开始处理人员权限指纹下发任务：WI：{1} 设备：{2} 目标通道：{3} 指令：{4}", TaskId, task.wi, client.currentDev.deviceName, packageIssuedByTheFingerprint.header.targetTunnelIndex, packageIssuedByTheFingerprint.packageName));

                    // 给上位机返回
                    client.currentDev.sendSysaniaServerGenericityMsgAndSendWithInt(61, 0, client.currentDev.di, packageIssuedByTheFingerprint.tunnelId, string.Format("任务ID：{0} ->发送指纹到 设备{1} -> 目标通道索引：{2} 人员：{3} ", TaskId, client.currentDev.deviceName, packageIssuedByTheFingerprint.header.targetTunnelIndex, task.wi), "设备" + client.currentDev.deviceName);

                    // The send result is not checked; the restarted timer bounds the wait, and if
                    // completionOfTask is not called within 60 s, resetTaskState drops the item.
                    client.sendData(packageIssuedByTheFingerprint);
                    // 这里等待发送指纹完成
                    //并在开始计时器
                    resetSubTaskTimer();

                    return;
                }
            }
            else
            {
                Logger.Debug(string.Format("任务ID：{0} ->人员权限指纹上传完成，开始下发指纹时 任务是空的，或者请求指纹上传失败！", TaskId));
            }
        }

        /// <summary>
        /// 取出当前任务的权限结构的详细信息
        /// </summary>
        /// <returns></returns>
        public PriInfo getCurrentTaskPriInfo()
        {
            // Returns null when no item is current.
            return seriaTask?.task?.AsyncState as PriInfo;
        }

        /// <summary>
        /// 把当前任务设置为不请求下发
        /// </summary>
        public void updatePriInfoIsAddOrUploadTo2()
        {
            PriInfo task = seriaTask?.task?.AsyncState as PriInfo;

            if (task != null)
            {
                // Writes the same sign 2 that completionOfTask writes, which also makes this
                // permission eligible as a fingerprint source in beginDoSendPackgeByTask.
                AccessPriService.Instance.updateAuthorityFromSign(task.id, 2);
            }
        }
        #endregion

        #region task 管理方法
        #region 该方法只有内部超时情况会调用

        /// <summary>
        /// 超时后清除当前任务及其通道的任务，并继续执行下一个任务
        /// </summary>
        public void resetTaskState() // 超时执行该方法
        {
            // With no current item, only the restart below runs.
            if (seriaTask.task != null)
            {
                PriInfo task = seriaTask.task.AsyncState as PriInfo;
                NetworkClient client = task.client as NetworkClient;

                if (client != null)
                {
                    // tunnelIndex is refreshed only when the tunnel is on this client; otherwise
                    // the message shows the value it already held.
                    if (client.tunelIndexDic.ContainsValue(task.tunnelId))
                    {
                        task.tunnelIndex = client.tunelIndexDic.First(temp => { return temp.Value == task.tunnelId; }).Key;


                    }
                    // 给上位机返回
                    client.currentDev.sendSysaniaServerGenericityMsgAndSendWithInt(61, 500, client.currentDev.di, task.tunnelId, string.Format("任务ID：{0} -> 执行超时！ 内容：该权限隶属设备->{1} 权限隶属通道索引->{2} 通道ID：{3}", TaskId, client.currentDev.deviceName, task.tunnelIndex, task.tunnelId), "设备->" + client.currentDev.deviceName);


                    //下发权限执行超时  清除与该设备相关的未完成的数据
                    client.unfinishedDatas.Clear();

                    // Every queued permission on the timed-out tunnel is removed, so the rest of
                    // that tunnel is not attempted in this run.
                    clearTaskWithTunnelId(task.tunnelId);
                }
            }
            //并继续执行下一个任务
            seriaTask.task = null;

            // seriaTask.task was nulled just before this call because beginDoTask starts an item
            // only when no Task is set and the serialize task is not processing.
            beginDoTask();
        }

        /// <summary>
        /// 执行下个任务
        /// </summary>
        public void proNextTask()
        {
            // 当前的子任务已经执行完成
            if (seriaTask?.TaskQueue.Count > 0)
            {
                //继续处理下个任务 
                seriaTask.triggerOneHandler();
            }
        }
        #endregion

        #region 该方法会判断是否 做修改标记置0以及删除权限请求
        /// <summary>
        /// 一条权限完成后执行
        /// </summary>
        public void completionOfTask()
        {
            // The permission must be read before seriaTask.task is cleared below.
            PriInfo task = seriaTask?.task?.AsyncState as PriInfo;
            if (task != null)
            {
                Logger.Debug(string.Format("任务ID：{0} -> 执行完成 用户WI：{1} ", TaskId, task.wi));

                // Marks the permission as done (sign 2).
                AccessPriService.Instance.updateAuthorityFromSign(task.id, 2);

                NetworkClient client = task.client as NetworkClient;

                client?.currentDev.sendSysaniaServerGenericityMsgAndSendWithInt(61, 0, client.currentDev.di, task.tunnelId, string.Format("任务ID：{0} -> 执行完成 设备{1} 通道逻辑ID：{2} 人员：{3} ", TaskId, client.currentDev.deviceName, task.tunnelId, task.wi), "设备" + client.currentDev.deviceName);
            }
            else
            {
                // Here task is null, so the logged WI is empty.
                Logger.Debug(string.Format("任务ID：{0} -> 执行失败 请检查 用户WI：{1} ", TaskId, task?.wi));
            }

            //成功结果直接进行下个任务
            seriaTask.task = null;
            // Stops the timeout for the finished item before the next one is triggered.
            stopSubTaskTimer();
            // An empty queue leaves the job idle until beginDoTask is called again.
            if (seriaTask?.TaskQueue.Count > 0)
            {
                //当前的子任务已经执行完成
                //继续处理下个任务
                seriaTask.triggerOneHandler();//执行下个任务
            }
        }
        #endregion

        #region 判断当前设备的指令执行情况的方法

        /// <summary>
        /// 判断设备指令下发是否完成
        /// </summary>
        /// <param name="devId"></param>
        /// <returns></returns>
        public bool currentDeviceTaskIsComplete(int devId)
        {
            // Only queued items are checked, not the one in seriaTask.task; an empty queue leaves
            // this true.
            bool isComplete = true;
            // Holds the queue's monitor while iterating, as currentTunnelTaskIsComplete also does.
            lock (seriaTask.TaskQueue)
            {
                if (seriaTask.TaskQueue == null || seriaTask.TaskQueue.Count < 1)
                {
                    isComplete = true;
                }

                // Stops at the first queued item for this device.
                foreach (PriInfo priTask in seriaTask.TaskQueue)
                {
                    if (priTask.devId == devId)
                    {
                        isComplete = false;
                        break;
                    }
                }
            }

            return isComplete;
        }

        /// <summary>
        /// 判断当前通道的权限是否下发完成
        /// </summary>
        /// <param name="tunnelID"></param>
        /// <returns></returns>
        public bool currentTunnelTaskIsComplete(int tunnelID)
        {
            // Besides answering, a true result resets the tunnel's modified sign to 0 and clears
            // its TunnelInfoSync request, so calling this changes stored state.
            bool isComplete = true;
            lock (seriaTask.TaskQueue)
            {
                if (seriaTask.TaskQueue == null || seriaTask.TaskQueue.Count < 1)
                {
                    isComplete = true;
                }

                // Any queued item on the tunnel makes the result false and skips the reset below.
                foreach (PriInfo priTask in seriaTask.TaskQueue)
                {
                    if (priTask.tunnelId == tunnelID)
                    {
                        isComplete = false;
                        break;
                    }
                }
            }

            // 如果权限下发完成 则 删除该通道权限请求 和 该通道下的权限的 权限修改标记置为0
            if (isComplete == true)
            {
                // 重置该通道逻辑ID 的权限同步的标识
                AccessPriService.Instance.updatePriModifiedSign(tunnelID, 0);

                // 取消该通道板权限同步请求
                AccessTunnelRequestService.Instance.clearRequest(tunnelID, Constant.DeviceRequestType.TunnelInfoSync);

                // Written only when the tunnel had no queued items.
                Logger.Debug(string.Format("通道逻辑ID: {0} 权限同步完成；重置该通道逻辑ID：{1} 的权限修改标识,清除该通道的同步权限请求", tunnelID, tunnelID));
            }

            // The item currently running is not counted, since only the queue is scanned.
            return isComplete;
        }
        #endregion

        #region 处理任务队列的方法
        /// <summary>
        /// 根据 权限的通道逻辑ID 来清理任务队列
        /// </summary>
        /// <param name="tunnelID"></param>
        public void clearTaskWithTunnelId(int tunnelID)
        {
            // With an empty queue nothing is removed.
            if (seriaTask?.TaskQueue.Count > 0)
            {
                // Example: a queue of [A(t1), B(t2), C(t1)] with tunnelID t1 gives [A, C] here and
                // leaves [B] in lstPri below.
                List<PriInfo> tasks = seriaTask?.TaskQueue.Where(task => { return task.tunnelId == tunnelID; }).ToList();
                if (tasks != null && tasks.Count > 0)
                {
                    // The kept items are built from a copy, so the live queue can be drained and
                    // refilled afterwards.
                    List<PriInfo> lstPri = seriaTask.TaskQueue.ToList();

                    foreach (PriInfo pri in tasks)
                    {
                        //拥有通道 移除任务
                        lstPri.Remove(pri);
                    }

                    // The empty loop body calls TryDequeue until it returns false, emptying the
                    // queue.
                    PriInfo priInfo = null;
                    do
                    {
                    } while (seriaTask.TaskQueue.TryDequeue(out priInfo));
                    //把剩余的任务都入队
                    lstPri.Reverse();
                    // Only the items not on the tunnel go back into the queue.
                    foreach (PriInfo I in lstPri)
                    {
                        seriaTask.TaskQueue.Enqueue(I);
                    }

                }
            }
        }

        /// <summary>
        /// True while an item is current, from the start of the request step until completionOfTask
        /// or resetTaskState clears it.
        /// </summary>
        public bool taskState()
        {
            if (seriaTask.task != null)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 准备开始执行任务
        /// </summary>
        public void beginDoTask()
        {

            // Prevents a second item from starting while one is being handled or waiting on the
            // timer.
            if (seriaTask.isProcessing == false && seriaTask.task == null)  //没有权限在执行
            {
                seriaTask.triggerOneHandler();
            }
        }

        /// <summary>
        /// 将权限添加到 任务队列里面
        /// </summary>
        /// <param name="priInfo"></param>
        public void addTaskOfT(PriInfo priInfo)
        {
            // Only enqueues; processing starts when beginDoTask or a completion triggers the next
            // item.
            seriaTask?.TaskQueue.Enqueue(priInfo);
        }
        #endregion
        #endregion
    }

}
