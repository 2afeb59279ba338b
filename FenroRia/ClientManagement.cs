/*
 * Accepts TCP connections from desktop clients, keeps the logged-in ones in ClientList under a
 * reader-writer lock, and pushes messages to all of them. Each connection is served by GetAnswer
 * in an endless read loop: the text is turned into an input message from its RequestType, a login
 * must succeed first, and later requests run SQL pre-processing, getResult, SQL post-processing
 * and then a written response. Successful write requests are also queued to handleRequestAction on
 * the thread pool. Notifications from the device-access layer arrive through
 * HandlerBase.postMessageToClient and become popup, progress-bar or device-status messages
 * broadcast by postMessage. loadClientServices must be called after construction to create the
 * listener, and clean stops it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using SysaniaCommon;
using SysaniaCommon.Events;
using SysaniaCommon.Network;
using SysaniaCommon.Text;
using MidaNo.Message;
using MidaNo.Message.MsgModle;
using MidaNo.Message.OutPut;
using ZenteRia.Events;
using ZenteRia.Model;
using ZenteRia.Model.Event;
using ZenteRia.Model.Message;
using ZenteRia.Model.RequestFactory;
using ZenteRia.NewAccess;
using Constant = ZenteRia.NewAccess.Constant;
using ZenteRia.NewAccess.Model;
using ZenteRia.NewAccess.Model.common;
using ZenteRia.NewAccess.Package;
using ZenteRia.NewAccess.PackageHandler;
using ZenteRia.NewAccess.Service;
using NormeTec;

namespace FenroRia
{
    /// <summary>
    /// The constructor attaches this instance to the RequestCmdEvent and to the static
    /// HandlerBase.postMessageToClient event, so those sources hold a reference to it and call into
    /// it from their own threads.
    /// </summary>
    public class ClientManagement
    {
        /// <summary>
        /// Milliseconds to wait for rwlocker; the ReaderWriterLock acquire calls throw an
        /// ApplicationException if the lock is not obtained in this time.
        /// </summary>
        private const int waitTimeOut = 1000;
        /// <summary>
        /// Guards ClientList: reader lock for broadcasts and the duplicate-login check, writer lock
        /// for adding in loginSuccess and removing in UserOffline.
        /// </summary>
        private readonly ReaderWriterLock rwlocker;
        /// <summary>
        /// Shared handler used for every local SQL statement in this class (login bookkeeping,
        /// tunnel requests, pending events).
        /// </summary>
        private DataBaseRequestHandleCenter clientRequest;
        /// <summary>
        /// Port the listener binds to; set once in the constructor.
        /// </summary>
        public int ClientPort { get; private set; }

        private volatile string _currentRequestValidationID;


        /// <summary>
        /// 用来调用数据操作layer的函数
        /// </summary>
        public WaitCallback handleRequestAction { get; set; }

        /// <summary>
        /// Null until loadClientServices succeeds; clean checks for null before stopping it.
        /// </summary>
        private TcpListenerPlus Server;

        /// <summary>
        /// One entry per connection that completed login, holding the user id and the TcpClient
        /// used for broadcasts.
        /// </summary>
        public List<ClientInfo> ClientList { get; private set; }

        /// <summary>
        /// A port of zero or below falls back to 60110, so new ClientManagement(0) listens on 60110
        /// once loadClientServices runs.
        /// </summary>
        public ClientManagement(int port)
        {
            rwlocker = new ReaderWriterLock();
            clientRequest = DataBaseRequestHandleCenter.Instance;
            _currentRequestValidationID = "";
            if (port > 0)
                ClientPort = port;
            else
                ClientPort = 60110;

            ClientList = new List<ClientInfo>();

     
            // Commands published as RequestCmdEvent reach handleRequest and are forwarded like
            // client write requests.
            EventAggregator.Instance.GetEvent<RequestCmdEvent>().Subscribe(handleRequest);

            // Access-layer notifications (with or without a ClientMsgModel) enter through
            // handlerPostMsgToClient.
            HandlerBase.postMessageToClient += handlerPostMsgToClient;
        }

        /// <summary>
        /// Wraps the command text as a non-query SQL message and hands it to handleRequestAction on
        /// a thread-pool thread; when no action is set the command is dropped.
        /// </summary>
        private void handleRequest(string cmd)
        {
            if (handleRequestAction != null)
            {
                InputSqlNoInqueryMessage er = new InputSqlNoInqueryMessage(cmd);
                // SourceData carries the raw command so the downstream handler can read the
                // original text.
                er.SourceData = cmd;
                ThreadPool.QueueUserWorkItem(handleRequestAction, er);
            }
        }

        /// <summary>
        /// Only the listener is stopped; ClientList and the already accepted connections are left
        /// as they are.
        /// </summary>
        public void clean()
        {
            if (Server != null)
                Server.Stop();
        }
        /// <summary>
        /// 向所有已登录的客户端推送消息
        /// </summary>
        /// <param name="obj">待推送的消息</param>
        public void postMessage(object obj)
        {
            // With no logged-in clients nothing is built or written.
            if (ClientList.Count > 0)
            {
                // Anything that is not an OutPutMessageBase becomes null here and matches neither
                // branch, so postMessage(null) or a null result from sentCenterConfirmMessage
                // sends nothing.
                OutPutMessageBase msg = obj as OutPutMessageBase;
                //检测是否为区域树
                if (msg is OutputRegionTreeMessage)
                {
                    // Region-tree messages are refilled per client: fillRegionTreeData(client.Uid)
                    // overwrites the shared message object before each write, so every client
                    // receives the tree for its own user id and the fill must stay inside the
                    // loop.
                    try
                    {
                        rwlocker.AcquireReaderLock(waitTimeOut);
                        foreach (ClientInfo client in ClientList)
                        {
                            // A client whose socket fails is skipped; the others still get the message.
                            try
                            {
                                // A new NetworkStreamPlus wrapper is created around the client's
                                // NetworkStream for each write, with the same string argument
                                // GetAnswer uses, so both sides of a connection use matching
                                // wrappers.
                                using (NetworkStreamPlus Stream = new NetworkStreamPlus(client.client.GetStream(), "sysaniaKey"))
                                {
                                    (msg as OutputRegionTreeMessage).fillRegionTreeData(client.Uid);
                                    Stream.Write(msg.Message);
                                }
                            }
                            catch
                            {
                            }
                        }
                    }
                    catch
                    {
                    }
                    finally
                    {
                        // Released in finally so that one failing client or a thrown write does
                        // not leave readers holding the lock and block loginSuccess and
                        // UserOffline.
                        rwlocker.ReleaseReaderLock();
                    }
                }
                else if (msg != null && !string.IsNullOrWhiteSpace(msg.Message))
                {
                    // All other messages must carry non-blank text; the same Message string is
                    // written to every client in the list.
                    try
                    {
                        rwlocker.AcquireReaderLock(waitTimeOut);
                        foreach (ClientInfo client in ClientList)
                        {
                            try
                            {
                                using (NetworkStreamPlus Stream = new NetworkStreamPlus(client.client.GetStream(), "sysaniaKey"))
                                {
                                    Stream.Write(msg.Message);
                                }
                            }
                            catch
                            {
                            }
                        }
                    }
                    catch
                    {
                    }
                    finally
                    {
                        // Same release rule as the region-tree branch above.
                        rwlocker.ReleaseReaderLock();
                    }
                }
            }
        }

        /// <summary>
        /// 接收来自准入层推送给客户端的消息
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="objParams"></param>
        public void handlerPostMsgToClient(object obj, object objParams)
        {
            // A non-null objParams means the access layer sent a ClientMsgModel describing the
            // message kind; without it the decision is made from the package type alone.
            if (objParams != null)
            {
                // Both arguments are converted with as, so a wrong type arrives as null in
                // clientMsgTypeHandler.
                clientMsgTypeHandler(obj as ReceivePackageData, objParams as ClientMsgModel);
            }
            else
            {
                if (obj is ReceivePackageData)
                {
                    ReceivePackageData tempObj = obj as ReceivePackageData;
                    // This package type produces a popup with the device name and the tunnel's
                    // NewAccessTunnelType name, sent to all clients.
                    if (tempObj.packageType == Constant.PackageType.WithMurderedMessage)
                    {
                        SysaniaServerPublicMessage msg = new SysaniaServerPublicMessage("弹窗事件");
                        // tunnelIndex is cast to NewAccessTunnelType only to get its display name
                        // for the popup text.
                        msg.additionalMsg = "当前设备-" + tempObj.client.currentDev.deviceName + " 通道- " +EnumToString.GetName<NewAccessTunnelType>((NewAccessTunnelType)tempObj.tunnelIndex);

                        msg.fillData("胁迫报警");
                        postMessage(msg);
                    }
                    else if (tempObj.packageType == Constant.PackageType.UploadFingerPrint)
                    {
                        // Fingerprint upload results are reported by uploadFingerprintHandler from
                        // the number of data items received.
                        uploadFingerprintHandler(tempObj);
                    }
                    else if (tempObj.packageType == Constant.PackageType.RequestUploadFingerprintMessage)
                    {
                        //请求上传指纹
                        requestUploadFingerPrintHandler(tempObj);
                    }
                    else if (tempObj.packageType == (Constant.PackageType)0x20)//锁状态
                    {

                    }
                    else if(tempObj.packageType ==(Constant.PackageType)0x90)
                    {
                        // The conflicting device name comes from tmpObj when the access layer
                        // supplied one, otherwise from the package's own devName.
                        string devName = tempObj.tmpObj != null ? tempObj.tmpObj.ToString() : tempObj.devName;
                        SysaniaServerPublicMessage msg = new SysaniaServerPublicMessage("弹窗事件");
                        msg.additionalMsg = "当前设备 - " + tempObj.client.currentDev.deviceName;
                        // The popup tells the user a device with the same identity is already
                        // registered and that a changed IP should go through device modification.
                        msg.fillData(string.Format("设备在服务器注册失败 \r\n 已存在相同的设备 -> {0} \r\n 如果是更换IP请使用设备修改功能。", devName));
                        postMessage(msg);
                    }else if(tempObj.packageType == (Constant.PackageType)0x9a)
                    {
                        // For this package type every client gets a popup confirming the
                        // fingerprints were downloaded to the device.
                        SysaniaServerPublicMessage msg = new SysaniaServerPublicMessage("弹窗事件");
                        msg.additionalMsg = "当前设备 - " + tempObj.client.currentDev.deviceName;
                        msg.fillData("指纹成功下载到设备");
                        postMessage(msg);
                    }
                }
            }
        }


        /// <summary>
        /// Dispatches on ClientMsgModel.msgType; a type not listed here is ignored and nothing is
        /// sent.
        /// </summary>
        private void clientMsgTypeHandler(ReceivePackageData obj, ClientMsgModel objParams)
        {
            //心跳链路
            if (objParams.msgType == EnumClientMsgType.keepLinkMsg)
            {
                // objParams.t carries the heartbeat payload, which keepLinkHandlerPkHandler
                // expects as a KeyValuePair<byte, int>.
                keepLinkHandlerPkHandler(obj, objParams.t);
            }
            else if (objParams.msgType == EnumClientMsgType.deviceBusyMsg)//设备正忙
            {
                // Logged at debug level before the busy popup so the package type that hit a busy
                // device is recorded.
                Logger.Debug(String.Format("消息类型：{0} 设备正忙", obj.packageType));

                // theDeviceIsBusy puts the package type into the popup text as well.
                theDeviceIsBusy(obj, objParams);
            }
            else if (objParams.msgType == EnumClientMsgType.occurDownloadException)//异常发生
            {
                // A download exception is reported with the same popup text priSendFinishMsg
                // builds for a finished permission send on that tunnel.
                priSendFinishMsg(obj, objParams);
            }
            else if (objParams.msgType == EnumClientMsgType.requestValidation)
            {
                // objParams.t is the list of card or fingerprint byte arrays used to look up the
                // employees for center verification.
                requestValidation(obj, objParams.t);
            }
            else if (objParams.msgType == EnumClientMsgType.progressBarPopup)
            {
                progressBarPopup(obj, objParams);
            }
            else if (objParams.msgType == EnumClientMsgType.hintMsg)//提示消息
            {
                hintMsg(obj, objParams);
            }
            else if (objParams.msgType == EnumClientMsgType.exceptionMsg)//异常信息
            {
                exceptionMsg(obj, objParams);
            }
            else if (objParams.msgType == EnumClientMsgType.serviceMessage)
            {
                // Business messages are routed further by objParams.businessType.
                handlerServiceMessage(obj, objParams);
            }
        }
        /// <summary>
        /// 业务消息
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="objParams"></param>
        private void handlerServiceMessage(ReceivePackageData obj, ClientMsgModel objParams)
        {
            // Only the device-version business type is handled; any other business type produces
            // no message.
            int businessType = objParams.businessType;
            //超级卫士-设备版本号
            if (businessType == (int)EnumDeviceOperationBusinessType.GETPERSISTSN)
            {
                // Forwards the access layer's text together with the business type so clients can
                // tell which request the answer belongs to.
                sendDevVersionToClient(obj, objParams);
            }
        }
        /// <summary>
        /// 发送超级卫士-设备版本号 到服务器客户端
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="objParams"></param>
        private void sendDevVersionToClient(ReceivePackageData obj, ClientMsgModel objParams)
        {
            // The payload only carries the business type; the message text itself is taken from
            // objParams.msg.
            MsgModelBase emp = new MsgModelBase();
            emp.businessType = objParams.businessType;
            // Sent as an ordinary popup of the server-message type through postMessage, so every
            // logged-in client receives it.
            OutputSysaniaServerGenericityMsg<MsgModelBase> responseMessage = this.createOutputSysaniaServerGenericityMsg<MsgModelBase>(PopupEventModelType.ordinary, objParams.msg, emp);
            this.postMessage(responseMessage);
        }
        //----------------------------------------------
        /// <summary>
        /// 创建 OutputSysaniaServerGenericityMsg 类型对象 并返回
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="popEventType">弹窗消息模式类型</param>
        /// <param name="msg">消息内容</param>
        /// <param name="t">附加数据</param>
        /// <returns></returns>
        public OutputSysaniaServerGenericityMsg<T> createOutputSysaniaServerGenericityMsg<T>(PopupEventModelType popEventType, string msg, T t) where T : new()
        {
            // The message type name is always that of SysaniaServerMsg; the caller chooses the
            // popup mode and the typed payload t, and fillData then builds the outgoing text from
            // msg.
            OutputSysaniaServerGenericityMsg<T> resultMsg = new OutputSysaniaServerGenericityMsg<T>(EnumToString.GetName<SysaniaMessageType>(SysaniaMessageType.SysaniaServerMsg))
            {
                PopupEventModelType = (int)popEventType,
                t = t
            };

            // fillData runs after PopupEventModelType and t are set, so the produced Message
            // includes them.
            resultMsg.fillData(msg);
            return resultMsg;
        }
        /// <summary>
        /// 提示消息
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="objParams"></param>
        private void hintMsg(ReceivePackageData obj, ClientMsgModel objParams)
        {
            // A plain hint popup: the device name goes in additionalMsg and the access layer's
            // text becomes the body.
            SysaniaServerPublicMessage msg = new SysaniaServerPublicMessage("弹窗事件");
            msg.additionalMsg = "当前设备 - " + obj.client.currentDev.deviceName;
            msg.fillData(objParams.msg);
            postMessage(msg);
        }

        private void exceptionMsg(ReceivePackageData obj, ClientMsgModel objParams)
        {
            // Like hintMsg but the device line is suffixed to mark an execution exception.
            SysaniaServerPublicMessage msg = new SysaniaServerPublicMessage("弹窗事件");
            msg.additionalMsg = "当前设备 - " + obj.client.currentDev.deviceName + " 执行异常！";
            msg.fillData(objParams.msg);
            postMessage(msg);
        }
        /// <summary>
        /// 进度条弹出
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="objParams"></param>
        private void progressBarPopup(ReceivePackageData obj, ClientMsgModel objParams)
        {
            // businessType is reused here as a PopupEventModelType value; values other than the
            // three progress-bar modes are ignored.
            switch (objParams.businessType)
            {
                case (int)PopupEventModelType.progressbar_popup:
                    popupProgressBar(obj, objParams);
                    break;
                case (int)PopupEventModelType.progressbar_offset_value:
                    // Only text and current value are passed, so the bar range falls back to the
                    // defaults of fillServerGenericityMsgAndSend (0 to 180).
                    progessBarOffSetValueWithText(SysaniaMessageType.PopupEvent, PopupEventModelType.progressbar_offset_value, objParams.msg, objParams.CurrentValue);
                    break;
                case (int)PopupEventModelType.progressbar_finished:
                    progessBarOffSetValueWithText(SysaniaMessageType.PopupEvent, PopupEventModelType.progressbar_finished, objParams.msg, objParams.CurrentValue);
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// 进度条偏移量 指定进度条文字信息
        /// </summary>
        /// <param name="sysaniaMessageType"></param>
        /// <param name="eventModelType"></param>
        /// <param name="progressText"></param>
        /// <param name="progressCurrentValue"></param>
        private void progessBarOffSetValueWithText(SysaniaMessageType sysaniaMessageType, PopupEventModelType eventModelType, string progressText, int progressCurrentValue = 1)
        {
            // Output is produced only for PopupEvent with the offset or finished mode; any other
            // combination sends nothing.
            if (sysaniaMessageType == SysaniaMessageType.PopupEvent)
            {
                if (eventModelType == PopupEventModelType.progressbar_offset_value)
                {
                    fillServerGenericityMsgAndSend(SysaniaMessageType.PopupEvent, PopupEventModelType.progressbar_offset_value, progressText, progressCurrentValue);
                }
                else if (eventModelType == PopupEventModelType.progressbar_finished)
                {
                    fillServerGenericityMsgAndSend(SysaniaMessageType.PopupEvent, PopupEventModelType.progressbar_finished, progressText, progressCurrentValue);
                }
            }
        }
        /// <summary>
        /// 填充消息 并 发送
        /// </summary>
        /// <param name="sysaniaMessageType"></param>
        /// <param name="eventModelType"></param>
        /// <param name="progressText"></param>
        /// <param name="progressCurrentValue"></param>
        private void fillServerGenericityMsgAndSend(SysaniaMessageType sysaniaMessageType, PopupEventModelType eventModelType, string progressText, int progressCurrentValue = 1, string progressGroupTitle = "", int progressMax = 180, int progressMin = 0)
        {
            // Builds a typed progress-bar message and broadcasts it. With the defaults, a call
            // with text "x" and value 30 yields Minimum 0, Maximum 180, CurrentValue 30, an empty
            // GroupTitle and "x" as both bar text and message text.
            OutputSysaniaServerGenericityMsg<ProgressBarMsgModel> resultMsg = new OutputSysaniaServerGenericityMsg<ProgressBarMsgModel>(EnumToString.GetName<SysaniaMessageType>(sysaniaMessageType));
            resultMsg.PopupEventModelType = (int)eventModelType;
            resultMsg.t = new ProgressBarMsgModel();
            resultMsg.t.Maximum = progressMax;
            resultMsg.t.Minimum = progressMin;
            resultMsg.t.CurrentValue = progressCurrentValue;
            resultMsg.t.GroupTitle = progressGroupTitle;
            resultMsg.t.Text = progressText;
            // fillData is called last so the serialized message includes the progress-bar fields
            // set above.
            resultMsg.fillData(progressText);
            postMessage(resultMsg);
        }
        /// <summary>
        /// 弹出进度条
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="objParams"></param>
        private void popupProgressBar(ReceivePackageData obj, ClientMsgModel objParams)
        {
            // Opens a bar on the clients: Maximum comes from the access layer and the group title
            // names the device, while Minimum and CurrentValue stay at the ProgressBarMsgModel
            // defaults.
            OutputSysaniaServerGenericityMsg<ProgressBarMsgModel> resultMsg = new OutputSysaniaServerGenericityMsg<ProgressBarMsgModel>(EnumToString.GetName<SysaniaMessageType>(SysaniaMessageType.PopupEvent));
            resultMsg.PopupEventModelType = (int)PopupEventModelType.progressbar_popup;
            resultMsg.t = new ProgressBarMsgModel();
            resultMsg.t.Maximum = objParams.Maximum;
            resultMsg.t.GroupTitle = "当前设备 - " + obj.client.currentDev.deviceName;
            resultMsg.t.Text = objParams.msg;
            resultMsg.fillData(objParams.msg);
            postMessage(resultMsg);
        }
        /// <summary>
        /// 权限发送完成 消息
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="objParams"></param>
        private void priSendFinishMsg(ReceivePackageData obj, ClientMsgModel objParams)
        {
            // The popup reports the tunnel by its numeric tunnelIndex, not by tunnel type name.
            SysaniaServerPublicMessage msg = new SysaniaServerPublicMessage("弹窗事件");
            msg.additionalMsg = "当前设备 - " + obj.client.currentDev.deviceName;
            msg.fillData(String.Format("通道：{0} 权限发送完成 ", obj.tunnelIndex));
            postMessage(msg);
        }
        /// <summary>
        /// 设备正忙
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="objParams"></param>
        private void theDeviceIsBusy(ReceivePackageData obj, ClientMsgModel objParams)
        {
            // The package type is appended to the busy text so the user can see which operation
            // was refused.
            SysaniaServerPublicMessage msg = new SysaniaServerPublicMessage("弹窗事件");
            msg.additionalMsg = "当前设备 - " + obj.client.currentDev.deviceName;

            msg.fillData(String.Format("设备正忙，请稍后再试！{0}", obj.packageType));
            postMessage(msg);
        }

        /// <summary>
        /// 请求中心验证  消息信息构造 业务-0x1B
        /// </summary>
        /// <param name="tempObj"></param>
        /// <param name="dataItemList"></param>
        private void requestValidation(ReceivePackageData tempObj, object dataItemList = null)
        {
            // Center verification: look up the employees matching the received card or fingerprint
            // data, record the request, and broadcast a confirmation message built from those
            // employees.
            SysaniaServerPublicMessage msg = new SysaniaServerPublicMessage("弹窗事件");
            // tunnelID ties the popup to the tunnel that asked for verification.
            msg.tunnelID = tempObj.tunnelId.ToString();

            // The device part joins name and di with '&', so a device named Gate with di 5 shows
            // as "Gate&5&" followed by the tunnel type name.
            msg.additionalMsg = string.Format("设备 - {0} \n通道:{1}", tempObj.client.currentDev.deviceName + "&" + tempObj.client.currentDev.di + "&", EnumToString.GetName<NewAccessTunnelType>((NewAccessTunnelType)tempObj.tunnelIndex));

            // The presence check uses the package's dataList, while the employee lookup uses the
            // dataItemList argument passed in from ClientMsgModel.t.
            if (tempObj.dataList != null && tempObj.dataList.Count > 0)
            {
                List<Employee> result = AccessEmployeeService.Instance.selectEmpListByCardIdAndFingerId(dataItemList as List<byte[]>);


                // A tunnel that already has an entry in the device's currentRequestQueue ends the
                // call here; the repeat call is logged and no confirmation is sent for it.
                if (tempObj.client.currentDev.currentRequestQueue.ContainsKey(tempObj.tunnelId.ToString()))
                {
                    msg.fillData(string.Format("中心验证 {0} 接收异常", tempObj.packageType));

                    Logger.Info(string.Format("设备：{0} \n通道:{1} 重复呼叫 中心验证 ", tempObj.client.currentDev.deviceName, tempObj.tunnelId.ToString()));
                    return;
                }

                // The center-verify event is generated from the first metadata item before the
                // confirmation is built.
                tempObj.generateCenterVerifyEvent(tempObj.client.currentDev, tempObj.metadataDataList[0], (int)tempObj.tunnelIndex);
                // sentCenterConfirmMessage returns null when the request row could not be written;
                // postMessage then sends nothing.
                OutPutMessageBase responseMessage = sentCenterConfirmMessage(tempObj, result);
                postMessage(responseMessage);
            }
            else
            {
                // With no received data every client gets a popup naming the package type that
                // arrived without content.
                msg.fillData(string.Format("中心验证 {0} 接收异常", tempObj.packageType));
                postMessage(msg);
            }
        }

        /// <summary>
        /// Marks the tunnel's request row as a new delayed-card request and then builds the
        /// confirmation. Format arguments are positional: {0} ri, {1} tunnel index, {2} current
        /// time as long, {3} device id, {4} ack value. If the first update fails and no
        /// accesstunnel_request row exists for the device, an ACCESS_DEV row is inserted and the
        /// same update is tried once more.
        /// </summary>
        public OutPutMessageBase sentCenterConfirmMessage(ReceivePackageData package, List<Employee> result)
        {
            if (!clientRequest.localRequestOk(string.Format("update accesstunnel_request set ri={0},tm={2},ack={4} where di={3} and tunnel={1}", (byte)MidaNo.RequestCommand.DelayedCardRequest, package.tunnelIndex, CommonHandler.DateTimeTolong(DateTime.Now), package.id, (byte)AckType.NEW_REQUEST), null))
            {
                // Checked only after the update failed, to tell a missing request row from a
                // failing statement.
                DataTable reqResult = clientRequest.localRequestDataTable(string.Format("select * from accesstunnel_request where di={0}", package.id), null);
                if (reqResult == null || !reqResult.hasRows())
                {
                    if (clientRequest.localRequestOk(string.Format("insert into ACCESS_DEV(di) values({0});", package.id), null))
                    {
                        if (clientRequest.localRequestOk(string.Format("update accesstunnel_request set ri={0},tm={2},ack={4} where di={3} and tunnel={1}", (byte)MidaNo.RequestCommand.DelayedCardRequest, package.tunnelIndex, CommonHandler.DateTimeTolong(DateTime.Now), package.id, (byte)AckType.NEW_REQUEST), null))
                        {
                            return createCenterConfirmMessage(package, result);
                        }
                    }
                }
                // Reached when rows exist but the update failed, or when the insert or the retried
                // update failed; the caller gets null.
                return null;
            }
            else
            {
                return createCenterConfirmMessage(package, result);
            }
        }

        /// <summary>
        /// Builds an OutputCenterConfirmMessage whose data is one row per matched employee, each
        /// carrying the device id, device name and tunnel index as constant columns next to wi, nm,
        /// num and pht.
        /// </summary>
        public OutPutMessageBase createCenterConfirmMessage(ReceivePackageData package, List<Employee> result)
        {
            OutPutMessageBase responseMessage = new OutputCenterConfirmMessage();

            StringBuilder wiText = new StringBuilder();
            wiText.Append("(");

            foreach (Employee emp in result)
            {
                // Collects the employee ids into an SQL IN list; employees with wi 3 and 7 give
                // "(3,7," at this point.
                wiText.Append(emp.wi + ",");
            }
            // Drops the trailing comma so the list becomes "(3,7" before the closing parenthesis
            // is added.
            wiText.Remove(wiText.Length - 1, 1);
            wiText.Append(")");

            Dictionary<string, object> parameters = new Dictionary<string, object>();
            // The device name goes in as the @dnm parameter, while device id, tunnel index and the
            // id list are formatted into the text.
            parameters.Add("@dnm", package.devName);
            responseMessage.fillData(DataBaseRequestHandleCenter.Instance.localRequestDataTable(string.Format("select {0} as di,@dnm as dnm,{1} as tunnel,wi,nm,num ,pht,{0} as id from employee where wi in {2}  ", package.id, package.tunnelIndex, wiText), parameters));
            return responseMessage;
        }

        /// <summary>
        /// 用户上传指纹处理
        /// </summary>
        /// <param name="tempObj"></param>
        private void uploadFingerprintHandler(ReceivePackageData tempObj)
        {
            // The result popup depends on the number of received data items; with none it reports
            // a receive exception for the package type.
            SysaniaServerPublicMessage msg = new SysaniaServerPublicMessage("弹窗事件");
            if (tempObj.dataList != null && tempObj.dataList.Count > 0)
            {
                msg.additionalMsg = "当前设备 - " + tempObj.client.currentDev.deviceName;

                // Exactly two items count as success; any other non-zero count is reported as an
                // upload failure.
                if (tempObj.dataList.Count == 2)//一个是发送指令一个是发送的数据
                {
                    msg.fillData("指纹已成功上传");
                }
                else
                {
                    msg.fillData("指纹上传失败");
                }
            }
            else
            {
                msg.fillData(string.Format("{0} 接收异常", tempObj.packageType));
            }

            postMessage(msg);
        }
        /// <summary>
        /// 请求上传指纹处理
        /// </summary>
        /// <param name="tempObj"></param>
        private void requestUploadFingerPrintHandler(ReceivePackageData tempObj)
        {
            // The popup is posted in every case; its body text is only set for a failed request or
            // missing data.
            SysaniaServerPublicMessage msg = new SysaniaServerPublicMessage("弹窗事件");
            if (tempObj.dataList != null && tempObj.dataList.Count > 0)
            {
                msg.additionalMsg = "当前设备 - " + tempObj.client.currentDev.deviceName;
                // A zero in either of the first two bytes of the first data item marks the request
                // as failed; the item must hold at least two bytes.
                if (tempObj.dataList[0][0] == 0 || tempObj.dataList[0][1] == 0)
                {
                    msg.fillData("请求上传指纹失败！");
                }
            }
            else
            {
                msg.fillData(string.Format("{0} 接收异常", tempObj.packageType));
            }

            postMessage(msg);
        }
        /// <summary>
        /// 心跳链路  在线或者离线状态
        /// </summary>
        /// <param name="tempObj"></param>
        /// <param name="objParams"></param>
        private void keepLinkHandlerPkHandler(ReceivePackageData tempObj, object objParams)
        {
            // The payload must be a boxed KeyValuePair<byte, int>; any other type, or null, is
            // only logged.
            if (objParams != null && objParams is KeyValuePair<byte, int>)
            {
                KeyValuePair<byte, int> kp = (KeyValuePair<byte, int>)objParams;

                // Key and Value are passed to the constructor as strings, Value first and then
                // Key, after the device di and deviceID.
                SysaniaServerPublicMessage msg = new SysaniaServerPublicMessage(tempObj.client.currentDev.di.ToString(),
                                tempObj.client.currentDev.deviceID.ToString(), kp.Value.ToString(), kp.Key.ToString(), "服务端业务消息");

                // Milliseconds since DateTime ticks zero, i.e. Now.Ticks divided by 10000, used as
                // the message's unique id.
                string uniqueID = ((long)new TimeSpan(DateTime.Now.Ticks).TotalMilliseconds).ToString();
                msg.msgUniqueID = uniqueID;
                // DeviceStatusSyn tells clients this is a device online/offline status sync rather
                // than a normal popup.
                msg.PopupEventModelType = (int)PopupEventModelType.DeviceStatusSyn;
                msg.additionalMsg = "当前设备 - " + tempObj.client.currentDev.deviceName;
                msg.fillData(true);
                postMessage(msg);
            }
            else
            {
                // Logs the actual payload type so a mismatched heartbeat payload can be traced.
                Logger.Info(string.Format("心跳同步状态参数类型:{0}", objParams == null ? "类型为null" : objParams.GetType().ToString()));
            }
        }

        /// <summary>
        /// Creates the listener on all local interfaces at ClientPort and wires GetAnswer as the
        /// per-connection handler; any exception during creation is swallowed and reported as
        /// false.
        /// </summary>
        public bool loadClientServices()
        {
            bool result = true;
            try
            {
                Server = new TcpListenerPlus(IPAddress.Any, ClientPort);
                Server.OnThreadTaskRequest += GetAnswer;
            }
            catch
            {
                result = false;
            }

            return result;
        }

        /// <summary>
        /// Returns WrongPWorUser unless the login query produced exactly one row. With one row the
        /// user id is read from its ui column and the result is OK, unless the same uid is already
        /// in ClientList with a different ip, which yields StillLogin. A repeated login from the
        /// same ip is accepted.
        /// </summary>
        private int getLoginRequest(InputMessageBase login, DataTable data, string ip, ref int uid)
        {
            int result = (int)Enum.InputMessageProcessResult.WrongPWorUser;
            if (login != null && data != null && data.Rows.Count == 1)
            {
                // int.Parse throws if the ui column is not numeric; that exception ends the
                // connection through GetAnswer's catch.
                uid = int.Parse(data.Rows[0]["ui"].ToString());
                result = (int)Enum.InputMessageProcessResult.OK;
                // Reader lock only, since the list is read; a return from inside the loop still
                // passes through finally and releases it.
                rwlocker.AcquireReaderLock(waitTimeOut);
                try
                {
                    foreach (ClientInfo ci in ClientList)
                    {
                        //判断是否重复登录 根据IP地址
                        if (ci.Uid == uid && ci.ip != ip)
                            return (int)Enum.InputMessageProcessResult.StillLogin;
                    }
                }
                finally
                {
                    rwlocker.ReleaseReaderLock();
                }
            }
            return result;
        }

        /// <summary>
        /// Registers the connection as a logged-in client under the writer lock and marks the user
        /// online in usr.
        /// </summary>
        private void loginSuccess(int uid, TcpClient tcpClient)
        {
            rwlocker.AcquireWriterLock(waitTimeOut);
            try
            {
                //当新设置的超级用户（登录中心服务器成功后） 则删除系统中的缓存数据 
                AccessSendTunnelPackageService.Instance.clearAccessSendTunnelPackage();

                // Adding to ClientList is what makes this connection receive postMessage
                // broadcasts.
                ClientList.Add(new ClientInfo { Uid = uid, client = tcpClient });
                // The return value of the online update is not checked; the client stays
                // registered either way.
                clientRequest.localRequestOk(string.Format("update usr set onl={0} where ui={1}", 1, uid), null);
            }
            finally
            {
                rwlocker.ReleaseWriterLock();
            }
        }

        /// <summary>
        /// Finds the entry by TcpClient reference, marks that user offline in usr and removes it; a
        /// connection that never logged in has no entry and nothing changes.
        /// </summary>
        private void UserOffline(TcpClient tcpClient)
        {
            rwlocker.AcquireWriterLock(waitTimeOut);
            try
            {
                foreach (ClientInfo ci in ClientList)
                {
                    if (ci.client == tcpClient)
                    {
                        bool b = clientRequest.localRequestOk(string.Format("update usr set onl={0} where ui={1}", 0, ci.Uid), null);
                        ClientList.Remove(ci);
                        // Leaving the loop right after Remove is required, because continuing a
                        // foreach over a list that was just modified throws
                        // InvalidOperationException.
                        break;
                    }
                }
            }
            finally
            {
                rwlocker.ReleaseWriterLock();
            }
        }

        /// <summary>
        /// Queues an accepted write request to handleRequestAction on the thread pool; with no
        /// action set the request is not forwarded.
        /// </summary>
        private void sendRequest(object obj)
        {
            if (handleRequestAction != null)
            {
                ThreadPool.QueueUserWorkItem(handleRequestAction, obj);
            }
        }

        /// <summary>
        /// The RequestType value is pulled from the text by regex and converted through
        /// EnumToString.GetValue; Login, Sql, SqlInquery and NonSqlControlCmd map to their input
        /// classes. A missing RequestType, an unknown name or a conversion error gives null, the
        /// last two after logging the whole text.
        /// </summary>
        private InputMessageBase createInputMessage(string Message)
        {
            string strRequesttype = RegexPlus.getRegexData("RequestType", Message);
            if (!string.IsNullOrEmpty(strRequesttype))
            {
                try
                {
                    var requestType = (InputMessageType)EnumToString.GetValue(typeof(InputMessageType), strRequesttype);
                    switch (requestType)
                    {
                        case InputMessageType.Login:
                            return new InputLoginMessage(Message);
                        case InputMessageType.Sql:
                            return new InputSqlNoInqueryMessage(Message);
                        case InputMessageType.SqlInquery:
                            return new InputSqlInqueryMessage(Message);
                        case InputMessageType.NonSqlControlCmd:
                            return new InputNonSqlMessage(Message);
                    }
                }
                catch
                {
                    Logger.Error("收到未知的用户请求：" + Environment.NewLine + Message);
                }
            }
            return null;
        }

        /// <summary>
        /// The listener passes the accepted TcpClient as sender. loginFlag and uid live for the
        /// whole connection, so only the first successful login on a connection is handled as a
        /// login.
        /// </summary>
        private void GetAnswer(object sender, EventArgs e)
        {
            TcpClient client = (TcpClient)sender;
            bool loginFlag = false;

            int uid = 0;

            // One stream wrapper serves every read and response on this connection.
            using (NetworkStreamPlus Stream = new NetworkStreamPlus(client.GetStream(), "sysaniaKey"))
            {
                // The loop only ends by an exception, including a failed read when the client
                // disconnects; the catch then unregisters the client and rethrows.
                while (true)
                {
                    try
                    {
                        string text;
                        Stream.Read(out text);
                        // Logs the raw text with the remote endpoint for each message received.
                        Logger.Debug(string.Format("收到客户端消息 从{1}收到\r\n {0}", text, client.Client.RemoteEndPoint.ToString()));

                        InputMessageBase message = createInputMessage(text);
                        bool sign = false;
                        if (message != null)
                        {
                            int ui = 0;
                            object result = null;
                            // A message that fails validateData is logged and no response is
                            // written.
                            if (message.validateData())
                            {
                                if (loginFlag == false)
                                {
                                    // Before login, any message other than a login is skipped with
                                    // no response.
                                    if (message is InputLoginMessage)
                                    {
                                        //如果上线设备超过20台
                                        if (ClientList.Count >= 20)
                                            throw new Exception("超过最大上线20人数");

                                        result = message.getResult();

                                        if (result is DataTable)
                                        {
                                            // The client ip is the part of the remote endpoint
                                            // text before the first ':', which is what
                                            // getLoginRequest compares with the stored ip.
                                            int loginResult = getLoginRequest(message, result as DataTable, client.Client.RemoteEndPoint.ToString().Split(':')[0], ref ui);
                                            if (loginResult == (int)Enum.InputMessageProcessResult.OK)
                                            {
                                                uid = ui;
                                                sign = true;
                                                loginFlag = true;
                                            }
                                            // The login table is replaced by the numeric login
                                            // result, which is what the response message carries
                                            // back.
                                            result = loginResult;
                                        }
                                    }
                                    else
                                    {
                                        continue;
                                    }
                                }
                                else
                                {
                                    // Pre-processing runs before getResult and post-processing
                                    // after it, so tunnel_pri and employee lookups in the pre step
                                    // see the rows as they were before the statement, and the
                                    // region tree pushed in the post step reflects the change.
                                    sqlExtendTheProcessing(message.SourceData);
                                    result = message.getResult();

                                    sqlExtendTheProcessingPost(message.SourceData, Stream, uid);
                                }

                                if (message.responseMessage != null)
                                {
                                    // Every response carries the result of getResult, or the login
                                    // code for a login.
                                    message.responseMessage.fillData(result);

                                    Stream.Write(message.responseMessage.Message);

                                    // Write requests (non-query SQL and non-SQL control commands)
                                    // are forwarded to handleRequestAction only when their result
                                    // is the boolean true.
                                    if (message is InputSqlNoInqueryMessage || message is InputNonSqlMessage)
                                    {
                                        if (result is bool && (bool)result == true)
                                        {
                                            sendRequest(message);
                                        }
                                    }

                                    // After a successful login the client first receives its
                                    // region tree and the pending events, and only then is added
                                    // to ClientList, so no broadcast is written to it before that
                                    // initial data.
                                    if (sign)
                                    {
                                        // Waits half a second after the login response before the
                                        // initial pushes.
                                        Thread.Sleep(500);
                                        //push Region Tree
                                        pushRegionTree(Stream, uid);
                                        //push Event 
                                        pushEvent(Stream);

                                        loginSuccess(ui, client);
                                    }
                                }
                            }
                            else
                            {
                                Logger.Info("解析请求失败：" + message.Message);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any failure in the loop unregisters the client, and the exception is
                        // rethrown out of the handler.
                        UserOffline(client);
                        throw ex;
                    }
                }
            }
        }

        /// <summary>
        /// Writes a region tree filled without a user id directly to the given stream.
        /// </summary>
        private void pushRegionTree(NetworkStreamPlus Stream)
        {
            OutputRegionTreeMessage regionTreeMessage = new OutputRegionTreeMessage();
            regionTreeMessage.fillRegionTreeData();
            Stream.Write(regionTreeMessage.Message);
        }

        /// <summary>
        /// 处理优化Sql 的执行
        /// </summary>
        /// <param name="SourceData"></param>
        protected void sqlExtendTheProcessing(string SourceData)
        {
            // getTegName returns a regex pattern for the table name together with the statement
            // type, and the pattern is applied to the trimmed text. For example "delete from
            // employee where wi=5" yields table employee and type delete, which leads to
            // proDelEmployee. Insert statements yield a pattern too but take the default branch
            // here.
            string tagName = "";
            SqlType sqlType = SqlType.update;
            string sourceStr = SourceData.Trim();
            tagName = getTegName(sourceStr, out sqlType);


            if (!string.IsNullOrWhiteSpace(tagName))
            {
                string tableName = RegexPlus.getValueByRegText(sourceStr, tagName);
                //----------------------------------------------------------------------------
                //首先根据sql语句找标签看是哪一个表
                //然后按照表名判断调用什么方法。
                //----------------------------------------------------------------------------
                switch (sqlType)
                {
                    case SqlType.delete:
                        delSqlText(tableName, SourceData);
                        break;
                    case SqlType.update:
                        doUpdateBefore(tableName, SourceData);
                        break;
                    case SqlType.alter:
                    case SqlType.create:
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Only updates of tunnel_pri, compared case-insensitively, get pre-processing.
        /// </summary>
        private void doUpdateBefore(string tableName, string sourceData)
        {
            if (!string.IsNullOrWhiteSpace(tableName))
            {
                string tableNameTolow = tableName.ToLower();
                if (tableNameTolow == "tunnel_pri")
                {
                    proUpdateTunnelPri(sourceData);
                }
            }
        }
        /// <summary>
        /// 优化特殊的删除语句
        /// </summary>
        /// <param name="tableName"></param>
        /// <param name="sql"></param>
        protected void delSqlText(string tableName, string sql)
        {
            // Table names are lowered first, so "EMPLOYEE" and "employee" take the same branch.
            if (!string.IsNullOrWhiteSpace(tableName))
            {
                string tableNameTolow = tableName.ToLower();
                switch (tableNameTolow)
                {
                    case "employee":
                        proDelEmployee(sql);
                        break;
                    case "tunnel_pri":
                        proDelTunnelPri(sql);
                        break;
                    default:
                        break;
                }
            }
        }
        /// <summary>
        /// 处理tunnel_pri update
        /// </summary>
        /// <param name="sourceData"></param>
        private void proUpdateTunnelPri(string sourceData)
        {
            // Works on the text after "where" to tell an id list from a single key=value
            // condition.
            string textAfterCondition = RegexPlus.getTextAfterCondition(sourceData, "where");
            if (!string.IsNullOrWhiteSpace(textAfterCondition))
            {
                if (textAfterCondition.Contains("in"))
                {
                    textAfterCondition = RegexPlus.getValueByRegText(textAfterCondition, @"\(.+\)");
                    textAfterCondition = textAfterCondition.Replace("(", "").Replace(")", "");
                    string[] tunnelIDS = textAfterCondition.Split(',');
                    if (tunnelIDS != null && tunnelIDS.Length > 0)
                    {

                    }
                }
                else if (textAfterCondition.Contains("=") && textAfterCondition.Contains("PRI_ID"))
                {
                    // Key-value pairs are read from the whole statement, not only the condition,
                    // so values from the SET part such as ADMIN_NUMBER are found alongside PRI_ID.
                    Dictionary<string, string> retDi = new Dictionary<string, string>();
                    //解析出 kvs
                    RegexPlus.getKeyValueFromText(sourceData, retDi);

                    // A missing ADMIN_NUMBER counts as 0, so only updates that set a positive
                    // admin number continue.
                    int adminNumber = retDi.ContainsKey("ADMIN_NUMBER") ? int.Parse(retDi["ADMIN_NUMBER"]) : 0;
                    if (retDi != null && retDi.ContainsKey("PRI_ID") && adminNumber > 0)
                    {
                        //判断该通道是否有 超级用户
                        int priID = int.Parse(retDi["PRI_ID"]);

                        // Loaded before the update runs, so adminNumber here is the row's value
                        // before this statement.
                        PriInfo curInfo = AccessPriService.Instance.loadPriInfoByPriId(priID);
  
                        // Only a privilege that is not yet an admin and is being made one triggers
                        // the check of the tunnel's other admins.
                        if (curInfo != null && curInfo.adminNumber < 1)//当前设置的不是超级用户
                        {
                            //获取改通道所有超级用户
                            List<PriInfo> result = AccessPriService.Instance.loadListByTunnelId(curInfo.tunnelId).FindAll(obj => { return obj.adminNumber > 0; });
                            //如果存在多个超级用户
                            if (result != null && result.Count >= 2)
                            {
                                // With two or more admins on the tunnel, the admin flag of the
                                // first one in the service's list is cleared; for admins with ids
                                // 11 and 12, privilege 11 gets 0.
                                AccessPriService.Instance.updateAdminNumberSign(result[0].id, 0);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// For a key=value condition naming TUNNEL_ID, marks that tunnel's privileges as deleted
        /// before the statement runs; a non-numeric TUNNEL_ID makes int.Parse throw.
        /// </summary>
        private void proDelTunnelPri(string SourceData)
        {
            string textAfterCondition = RegexPlus.getTextAfterCondition(SourceData, "where");
            if (!string.IsNullOrWhiteSpace(textAfterCondition))
            {
                if (textAfterCondition.Contains("in"))
                {
                    textAfterCondition = RegexPlus.getValueByRegText(textAfterCondition, @"\(.+\)");
                    textAfterCondition = textAfterCondition.Replace("(", "").Replace(")", "");
                    string[] tunnelIDS = textAfterCondition.Split(',');
                    if (tunnelIDS != null && tunnelIDS.Length > 0)
                    {

                    }
                }
                else if (textAfterCondition.Contains("="))
                {
                    Dictionary<string, string> retDi = new Dictionary<string, string>();
                    //解析出 kvs
                    RegexPlus.getKeyValueFromText(textAfterCondition, retDi);
                    if (retDi != null && retDi.ContainsKey("TUNNEL_ID"))
                    {
                        string tunnelID = retDi["TUNNEL_ID"];
                        AccessPriService.Instance.updatePriModifiedSign(int.Parse(tunnelID), (int)RefreshPriStatus.Delete);
                    }
                }
            }
        }

        /// <summary>
        /// Before employees are deleted, their privilege rows are read and one DELETE_USER_CMD
        /// package entry per privileged tunnel is queued, so the access devices are told to remove
        /// those users.
        /// </summary>
        private void proDelEmployee(string SourceData)
        {
            string textAfterCondition = RegexPlus.getTextAfterCondition(SourceData, "where");
            if (!string.IsNullOrWhiteSpace(textAfterCondition))
            {
                if (textAfterCondition.Contains("in"))
                {
                    textAfterCondition = RegexPlus.getValueByRegText(textAfterCondition, @"\(.+\)");
                    // The parenthesised id list is stripped of its brackets: "wi in (3,7)" gives
                    // "(3,7)" and then "3,7".
                    textAfterCondition = textAfterCondition.Replace("(", "").Replace(")", "");
                    string[] wiIDS = textAfterCondition.Split(',');
                    if (wiIDS != null && wiIDS.Length > 0)
                    {
                        // int.Parse accepts surrounding spaces, so "3, 7" parses, but any
                        // non-numeric entry throws.
                        int[] wis = Array.ConvertAll<string, int>(wiIDS, a => int.Parse(a));
                        List<PriInfo> curPriInfos = AccessPriService.Instance.loadListByListWI(new List<int>(wis));
                        if (curPriInfos != null && curPriInfos.Count > 0)
                        {
                            List<AccessSendTunnelPackageInfo> sendLst = new List<AccessSendTunnelPackageInfo>();
                            //将需要操作的通道，生成一条日志
                            foreach (PriInfo curPri in curPriInfos)
                            {
                                AccessSendTunnelPackageInfo sendInfo = new AccessSendTunnelPackageInfo();
                                sendInfo.TUNNEL_DI = curPri.tunnelId;
                                sendInfo.CMD = (byte)NewAccessFrameCmd.DELETE_USER_CMD;
                                sendLst.Add(sendInfo);
                            }
                            AccessSendTunnelPackageService.Instance.addAccessSendTunnelPackageInfo(sendLst);
                        }

                    }
                }
                else if (textAfterCondition.Contains("="))
                {
                    // Takes the text after the first '=': "wi=5" gives "5"; a value that does not
                    // parse as an int skips the branch.
                    string wiID = textAfterCondition.Split('=')[1];
                    int priWI = -1;
                    if (wiID != null && int.TryParse(wiID, out priWI))
                    {
                        List<PriInfo> curPriInfos = AccessPriService.Instance.loadListByWI(priWI);
                        if (curPriInfos != null && curPriInfos.Count > 0)
                        {
                            List<AccessSendTunnelPackageInfo> sendLst = new List<AccessSendTunnelPackageInfo>();
                            //将需要操作的通道，生成一条日志
                            foreach (PriInfo curPri in curPriInfos)
                            {
                                AccessSendTunnelPackageInfo sendInfo = new AccessSendTunnelPackageInfo();
                                sendInfo.TUNNEL_DI = curPri.tunnelId;
                                sendInfo.CMD = (byte)NewAccessFrameCmd.DELETE_USER_CMD;
                                sendLst.Add(sendInfo);
                            }
                            AccessSendTunnelPackageService.Instance.addAccessSendTunnelPackageInfo(sendLst);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Despite its name the return value is a regex lookbehind pattern that matches the table
        /// name after "delete from", "insert into" or "update". The statement kind is detected
        /// case-insensitively from the start of the text; anything else returns an empty pattern
        /// with errorSQLType.
        /// </summary>
        private static string getTegName(string SqlText, out SqlType type)
        {
            string tableName = string.Empty;
            type = SqlType.errorSQLType;
            if (SqlText.StartsWith("delete", StringComparison.OrdinalIgnoreCase))
            {
                tableName = @"(?<=(delete[\s]+(from)[\s]+))[\S]+";
                type = SqlType.delete;
            }
            else if (SqlText.StartsWith("insert", StringComparison.OrdinalIgnoreCase))
            {
                tableName = @"(?<=(insert[\s]+(into)[\s]+))[\w]+";
                type = SqlType.insert;
            }
            else if (SqlText.StartsWith("update", StringComparison.OrdinalIgnoreCase))
            {
                type = SqlType.update;
                tableName = @"(?<=(update[\s]+))[\S]+";
            }
            return tableName;
        }

        /// <summary>
        /// 对sql 扩展执行后的数据进行处理。
        /// </summary>
        /// <param name="SourceData"></param>
        private void sqlExtendTheProcessingPost(string SourceData, NetworkStreamPlus stream, int ui)
        {
            // Parses the statement the same way as sqlExtendTheProcessing, but dispatches to the
            // post-processing handlers, which also get this client's stream and user id.
            string tagName = "";
            SqlType sqlType = SqlType.update;
            string sourceStr = SourceData.Trim();
            tagName = getTegName(sourceStr, out sqlType);


            if (!string.IsNullOrWhiteSpace(tagName))
            {
                string tableName = RegexPlus.getValueByRegText(sourceStr, tagName);
                //----------------------------------------------------------------------------
                //首先根据sql语句找标签看是哪一个表
                //然后按照表名判断调用什么方法。
                //----------------------------------------------------------------------------
                switch (sqlType)
                {
                    // Only deletes from access_tunnel have post-processing.
                    case SqlType.delete:
                        delSqlTextPost(tableName, SourceData, stream, ui);

                        break;
                    case SqlType.update:
                        doUpdatePost(tableName, SourceData);
                        break;
                    case SqlType.alter:
                    case SqlType.create:
                    default:
                        break;
                }
            }
        }

        private void delSqlTextPost(string tableName, string sourceData, NetworkStreamPlus stream, int ui)
        {
            if (!string.IsNullOrWhiteSpace(tableName))
            {
                string tableNameTolow = tableName.ToLower();

                if (tableNameTolow == "access_tunnel")
                {
                    delAccessTunnelPost(sourceData, stream, ui);
                }
            }
        }
        /// <summary>
        /// 通道删除
        /// </summary>
        /// <param name="sourceData"></param>
        /// <param name="stream"></param>
        /// <param name="ui"></param>
        private void delAccessTunnelPost(string sourceData, NetworkStreamPlus stream, int ui)
        { 
            // When a single tunnel is deleted by TUNNEL_ID, only the requesting client is sent a
            // fresh region tree; other clients are not notified here.
            string textAfterCondition = RegexPlus.getTextAfterCondition(sourceData, "where");
            if (!string.IsNullOrWhiteSpace(textAfterCondition))
            {
                if (textAfterCondition.Contains("in"))
                {
                    textAfterCondition = RegexPlus.getValueByRegText(textAfterCondition, @"\(.+\)");
                    textAfterCondition = textAfterCondition.Replace("(","").Replace(")","");
                    string[] tunnelIDS = textAfterCondition.Split(',');
                    if (tunnelIDS != null && tunnelIDS.Length > 0)
                    {

                    }
                }
                else if (textAfterCondition.Contains("="))
                {
                    Dictionary<string, string> retDi = new Dictionary<string, string>();
                    //解析出 kvs
                    RegexPlus.getKeyValueFromText(textAfterCondition,retDi);
                    if (retDi != null && retDi.ContainsKey("TUNNEL_ID"))
                    {
                        pushRegionTree(stream,ui);
                    }
                }
            }
        }

        private void doUpdatePost(string tableName, string sourceData)
        {
            if (!string.IsNullOrWhiteSpace(tableName))
            {
                string tableNameTolow = tableName.ToLower();
                if (tableNameTolow == "access_tunnel")
                {
                }
            }
        }

        /// <summary>
        /// Fills the tree for the given user id and writes it to this client's stream only.
        /// </summary>
        private void pushRegionTree(NetworkStreamPlus Stream,int ui)
        {
            OutputRegionTreeMessage regionTreeMessage = new OutputRegionTreeMessage();
            regionTreeMessage.fillRegionTreeData(ui);
            Stream.Write(regionTreeMessage.Message);
        }

        /// <summary>
        /// Sends all rows of CONFIRMEVENT, joined with device to get dt, as one event message; rows
        /// that do not convert to an event are skipped, and an empty list is still sent.
        /// </summary>
        private void pushEvent(NetworkStreamPlus Stream)
        {
            OutputEventMessage Eventes = new OutputEventMessage();
            List<ReportEventInfo> eventList = new List<ReportEventInfo>();
            DataTable curTable = clientRequest.localRequestDataTable("select CONFIRMEVENT.*,dt from CONFIRMEVENT join device on device.di=CONFIRMEVENT.di", null);
            if (curTable != null && curTable.Rows.Count > 0)
            {
                foreach (DataRow curRow in curTable.Rows)
                {
                    ReportEventInfo curEventInfo = ReportInfoFactory.Instance.getEventInfoFromDataBase(curRow, true);
                    if (curEventInfo != null && curEventInfo.sysaniaEvent != null)
                    {
                        // reportCamera is cleared on each event before sending in this startup
                        // push.
                        curEventInfo.sysaniaEvent.reportCamera = false;
                        eventList.Add(curEventInfo);
                    }
                }
            }
            Eventes.fillData(eventList);
            Stream.Write(Eventes.Message);
        }
    }
}
