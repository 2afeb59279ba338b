/*
 * Keeps a cache of devices, turns incoming UDP datagrams and TCP frames from devices into parsed
 * packages, events and database commands, and routes request factories to devices and outgoing
 * messages to the handleMessage callback. loadDeviceServices binds the UDP port and starts
 * handleUdpService, which loads all devices, starts the offline timer and pushes each datagram
 * into dataQueue. The doHandlePackage thread, started by the constructor, drains that queue and
 * handles each package. Requests raised by packages or devices come back through handleRequest.
 * Events gather in eventList under rwlocker until getMessage drains them, and tunnelDic caches
 * tunnel rows.
 */
using SysaniaCommon;
using SysaniaCommon.Events;
using SysaniaCommon.Text;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Net;
using System.Net.Sockets;
using System.Threading;

using System.Diagnostics;
using System.Globalization;

using NormeTec;
using MidaNo.RequestFactory;
using MidaNo.RequestFactory.ClientRequestFactory.NewAccess.ClientNonSqlPackageHandler;
using MidaNo.RequestFactory.PackageRequestFactory;
using ZenteRia.Model;
using ZenteRia.NewAccess;
using PackageType = ZenteRia.NewAccess.Constant.PackageType;
using ZenteRia.Model.Event;
using ZenteRia.Model.Message;
using ZenteRia.Model.RequestFactory;
using MidaNo.Message;
using MidaNo.Message.MsgModle;
using MidaNo.Message.OutPut;
using MidaNo.Package;

using ZenteRia.NewAccess.RequestFactory;
using ZenteRia.NewAccess.Service;
using ZenteRia.NewAccess.Package.Send;
using ZenteRia.Events;
using ZenteRia.NewAccess.Model;

using MidaNo;

namespace FenroRia
{
    /// <summary>
    /// Several threads touch the shared state: the UDP receive thread, the package thread, the
    /// offline timer, thread-pool work items and TCP connection handlers. deviceList and tunnelDic
    /// are concurrent dictionaries, while eventList is guarded by rwlocker.
    /// </summary>
    public class DeviceManagement
    {
        /// <summary>
        /// Runs doHandlePackage for the life of the instance; as a background thread it does not
        /// keep the process alive.
        /// </summary>
        private Thread udpHandler;
        /// <summary>
        /// Set in handleUdpService to run checkOffLine at once and then every 10000 ms;
        /// System.Threading.Timer callbacks run on pool threads and can overlap when one check
        /// takes longer than the period.
        /// </summary>
        public Timer timer;
        /// <summary>
        /// Lock object for eventList; addEvent and getMessage take it, haveMessage does not.
        /// </summary>
        private readonly object rwlocker = new object();
        private readonly ReaderWriterLock controllerListLocker = new ReaderWriterLock();
        /// <summary>
        /// Seconds that must pass since lastSendTime before sendRegionTree sends again; starts at 0
        /// and is set to 1 or 5 by each call.
        /// </summary>
        private int lastTimewait;
        /// <summary>
        /// Invoked from doHandlePackage when handling a package throws OutOfMemoryException; when
        /// it is null that case is only logged.
        /// </summary>
        public Action restartAction;
        /// <summary>
        /// MinValue makes the first interval measured in sendRegionTree huge, so the first region
        /// tree goes out at once.
        /// </summary>
        private DateTime lastSendTime = DateTime.MinValue;

        /// <summary>
        /// A port of zero or less falls back to 60110. The package thread starts here, before any
        /// UDP listening, and waits on _signalQueue until handleUdpService enqueues data.
        /// </summary>
        public DeviceManagement(int port)
        {
            if (port > 0)
            {
                udpPort = port;
            }
            else
            {
                udpPort = 60110;
            }
            // Created before the thread below starts, since doHandlePackage waits on it as its
            // first step.
            _signalQueue = new AutoResetEvent(false);
            deviceList = new System.Collections.Concurrent.ConcurrentDictionary<long, DeviceBase>();
            eventList = new List<ReportEventInfo>();
            tunnelDic = new ConcurrentDictionary<int, AccessTunnel>();
            udpHandler = new Thread(doHandlePackage);
            udpHandler.IsBackground = true;
            udpHandler.Start();

            AccessTunnelService.Instance.updateAllTunnelOnLineSign(0, -1);

            // Events published as GenerateEvent elsewhere join the same pending list as events
            // parsed from packets.
            EventAggregator.Instance.GetEvent<GenerateEvent>().Subscribe(addEvent);

        }

        /// <summary>
        /// Closing the client makes the blocked Receive in handleUdpService throw; that loop logs
        /// the exception only while ApplicationInfo.RunApplication is true.
        /// </summary>
        public void clean()
        {
            if (udpServer != null)
            {
                udpServer.Close();
            }
        }

        /// <summary>
        /// Sink for every outgoing message this class builds; it is called without a null check, so
        /// it must be set before requests, region trees or generic messages are produced.
        /// </summary>
        public WaitCallback handleMessage { get; set; }

        public int udpPort { get; private set; }

        /// <summary>
        /// Keyed by deviceID; getCurrentDevice(long) looks entries up by that key, while
        /// getCurrentDevice(int) scans for a matching di. Registration in doHandlePackage adds
        /// entries under the identity read from the packet, and updateDeviceListKey can move an
        /// entry to a new key.
        /// </summary>
        public ConcurrentDictionary<long, DeviceBase> deviceList { get; private set; }

        /// <summary>
        /// Pending events waiting for getMessage; guarded by rwlocker.
        /// </summary>
        private List<ReportEventInfo> eventList { get; set; }

        /// <summary>
        /// Bound by loadDeviceServices; doHandlePackage sends UDP replies through it, so replies
        /// need that call to have succeeded.
        /// </summary>
        public UdpClient udpServer { get; private set; }

        /// <summary>
        /// 请求的UDP处理回掉，重新分配优先级。
        /// </summary>
        /// <param name="obj"></param>
        public void handleRequest(object obj)
        {
            // Called as handleRequestAction by each package in doHandlePackage. A null factory
            // means the object was not recognised and nothing happens. Both new-access factory
            // kinds are handled first and then the raw object is examined again by
            // clientManagementtBusiness; every other factory goes through handlerRequestFactory
            // only.
            var request = RequestFactoryManagement.GetRequestFactory(obj);
            if (request != null)
            {
                Logger.Debug(request);
                if (request is NewAccesstRequestFactoryBase)
                {
                    handlerNewAccessRequestFactory(request as NewAccesstRequestFactoryBase);
                    clientManagementtBusiness(obj);
                }
                else if (request is NewAccessNonRequestFactoryBase)
                {
                    handlerNewAccessNonRequestFactory(request as NewAccessNonRequestFactoryBase);
                    clientManagementtBusiness(obj);
                }
                else
                {
                    handlerRequestFactory(request);
                }
            }
        }

        /// <summary>
        /// 发包之前修改包内容
        /// </summary>
        /// <param name="factory"></param>
        /// <param name="obj"></param>
        private void beforSendPackage(RequestFactoryBase factory, object obj)
        {
            if (factory is ManualSendPriSyncFactory)
            {
                var tmp = factory as ManualSendPriSyncFactory;
                if (tmp.requestList != null)
                {
                    var tmp2 = tmp.requestList.Count;
                }
            }
        }

        //客户端管理响应业务逻辑，类似NormeTec服务
        #region 客户端管理响应业务逻辑

        private void clientManagementtBusiness(object obj)
        {
            // Two raw message kinds matter here: a failed centre verification answer, which
            // removes the tunnel's pending entry from the owning device's currentRequestQueue, and
            // a non-query SQL message, which is mirrored onto the local caches through
            // extendTheProcessingPost.
            if (obj is InputNonSqlMessage)
            {
                var tmp = obj as InputNonSqlMessage;
                if (tmp != null)
                {
                    if (tmp.getPackageType() == PackageType.ClientNonDBQueryRequest)
                    {
                        if (tmp.Parms != null)
                        {
                            if (tmp.Parms.ContainsKey("cmdType"))
                            {
                                if (tmp.Parms["cmdType"].ToString() == "中心验证")
                                {
                                    if (tmp.Parms.ContainsKey("msgUniqueID"))
                                    {
                                        // The result and tunnelID keys are read without a
                                        // ContainsKey check, so a message lacking them, or a
                                        // result text that is not a boolean, throws out of this
                                        // method to the caller of handleRequest.
                                        if (!bool.Parse(tmp.Parms["result"].ToString()))
                                        {
                                            // The tunnel comes from the cache when present,
                                            // otherwise from the service; a tunnel fetched here is
                                            // not added to tunnelDic.
                                            var currentTunnelID = Convert.ToInt32(tmp.Parms["tunnelID"].ToString());
                                            AccessTunnel currentTunnel = null;
                                            if (tunnelDic.ContainsKey(currentTunnelID))
                                            {
                                                currentTunnel = tunnelDic[currentTunnelID];
                                            }
                                            else
                                            {
                                                currentTunnel = AccessTunnelService.Instance.getById(currentTunnelID);
                                            }
                                            if (currentTunnel != null)
                                            {
                                                // Devices are matched by di against the tunnel's
                                                // devId, and the pending request is keyed by the
                                                // tunnel id as text, so tunnel 42 sits under key
                                                // "42". The method returns after the first removal,
                                                // so at most one queue entry is cleared.
                                                foreach (var item in deviceList.Values)
                                                {
                                                    if (item.di == currentTunnel.devId)
                                                    {
                                                        if (item is NewAccessDevice)
                                                        {
                                                            NewAccessDevice tmpc = (NewAccessDevice)item;
                                                            if (tmpc.currentRequestQueue.ContainsKey(currentTunnelID.ToString()))
                                                            {
                                                                tmpc.currentRequestQueue.Remove(currentTunnelID.ToString());
                                                                return;
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            else if (obj is InputSqlNoInqueryMessage)
            {
                //目前只处理数据变更的非查询sql包
                var tmp = obj as InputSqlNoInqueryMessage;

                if (tmp != null)
                {
                    // SourceData is the SQL text itself.
                    extendTheProcessingPost(tmp.SourceData);
                }
            }
        }

        /// <summary>
        /// 与中心的数据同步，类似NormeTec服务
        /// </summary>
        /// <param name="SourceData"></param>
        private void extendTheProcessingPost(string SourceData)
        {
            // The leading keyword picks both the SQL kind and the pattern that extracts the table
            // name; an unrecognised statement leaves the pattern empty and nothing happens. For
            // example, delete from access_tunnel where TUNNEL_ID=5 gives the delete kind and the
            // table access_tunnel, which leads to delAccessTunnelPost.
            var tmpRegStr = string.Empty;

            SqlType tmpSqlType = SqlType.none;

            // Trimming lets statements with leading spaces pass the StartsWith checks in
            // getTegName; a null SourceData throws here.
            var sql = SourceData.Trim();

            tmpRegStr = getTegName(sql, ref tmpSqlType);

            if (!string.IsNullOrWhiteSpace(tmpRegStr))
            {
                var tableName = RegexPlus.getValueByRegText(sql, tmpRegStr);

                // Delete and update statements are passed on by table name; insert statements and
                // the none kind stop here.
                switch (tmpSqlType)
                {
                    case SqlType.delete:

                        delSqlTextPost(tableName, SourceData);
                        break;
                    case SqlType.insert:
                        break;
                    case SqlType.update:
                        doUpdatePost(tableName, SourceData);
                        break;
                    default:
                        break;
                }
            }
        }

        private void delSqlTextPost(string tableName, string sourceData)
        {
            if (!string.IsNullOrWhiteSpace(tableName))
            {
                // Lower-casing makes the table match case-insensitive, so ACCESS_TUNNEL and
                // access_tunnel both reach delAccessTunnelPost.
                var tmpLowerString = tableName.ToLower();

                switch (tmpLowerString)
                {
                    case "access_tunnel":
                        delAccessTunnelPost(sourceData);
                        break;
                    default:

                        break;
                }
            }
        }

        private void delAccessTunnelPost(string sourceData)
        {
            // Only the condition after where is examined; a delete without a where clause gives
            // empty text and nothing is changed.
            var tmpText = RegexPlus.getTextAfterCondition(sourceData, "where");
            if (!string.IsNullOrWhiteSpace(tmpText))
            {
                if (tmpText.Contains("in"))
                {
                    tmpText = RegexPlus.getValueByRegText(tmpText, @"\(.+\)");
                    tmpText = tmpText.Replace("(", "").Replace(")", "");
                    var tmpID = tmpText.Split(',');
                    if (tmpID != null)
                    {
                        if (tmpID.Length > 0)
                        {

                        }
                    }
                }
                else if (tmpText.Contains("="))
                {
                    // For a single equality condition such as TUNNEL_ID=5, the parsed pairs must
                    // contain the exact key TUNNEL_ID with an integer value; the tunnel is then
                    // dropped from tunnelDic and from one device's valid tunnel index map.
                    Dictionary<string, string> tmp = new Dictionary<string, string>();
                    RegexPlus.getKeyValueFromText(tmpText, tmp);
                    if (tmp != null)
                    {
                        if (tmp.ContainsKey("TUNNEL_ID"))
                        {
                            int tmpTunnelID = -1;
                            if (int.TryParse(tmp["TUNNEL_ID"], out tmpTunnelID))
                            {
                                if (tunnelDic.ContainsKey(tmpTunnelID))
                                {
                                    AccessTunnel tmpTunnel = null;
                                    tunnelDic.TryRemove(tmpTunnelID, out tmpTunnel);
                                }
                                // Each NewAccessDevice's tunnelIndexDicvalid maps a tunnel index
                                // byte to an entry whose v is the tunnel id. The first matching
                                // index is removed and the outer loop stops, so only the first
                                // device holding that tunnel is updated. Because 0 stands for not
                                // found, an entry stored under index 0 is left in place.
                                foreach (var item in deviceList)
                                {
                                    if (item.Value is NewAccessDevice)
                                    {
                                        var tmpDevice = item.Value as NewAccessDevice;
                                        byte tmpFlag = 0;
                                        foreach (var item2 in tmpDevice.client.tunnelIndexDicvalid)
                                        {
                                            if (item2.Value.v == tmpTunnelID)
                                            {
                                                tmpFlag = item2.Key;
                                                break;
                                            }
                                        }
                                        if (tmpFlag > 0)
                                        {
                                            tmpDevice.client.tunnelIndexDicvalid.Remove(tmpFlag);
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }
                    //移除设备中的通道集合
                }
            }
        }

        /// <summary>
        /// 与中心的数据同步，类似NormeTec服务
        /// </summary>
        /// <param name="tableName"></param>
        /// <param name="sourceData"></param>
        private void doUpdatePost(string tableName, string sourceData)
        {

        }

        /// <summary>
        /// Returns a lookbehind pattern that matches the token right after the statement's leading
        /// words, and sets type to match. For update access_tunnel set X=1 the pattern yields
        /// access_tunnel; for insert into t(a) values (1) the word-only pattern yields t, while
        /// delete and update take the whole run of non-space characters. Text starting with none of
        /// the three keywords returns an empty string and leaves type as the caller set it.
        /// </summary>
        private static string getTegName(string SqlText, ref SqlType type)
        {
            string tmpRegStr = string.Empty;
            if (SqlText.StartsWith("delete", StringComparison.OrdinalIgnoreCase))
            {
                tmpRegStr = @"(?<=(delete[\s]+(from)[\s]+))[\S]+";
                type = SqlType.delete;
            }
            else if (SqlText.StartsWith("insert", StringComparison.OrdinalIgnoreCase))
            {
                tmpRegStr = @"(?<=(insert[\s]+(into)[\s]+))[\w]+";
                type = SqlType.insert;
            }
            else if (SqlText.StartsWith("update", StringComparison.OrdinalIgnoreCase))
            {
                type = SqlType.update;
                //update-空格或者table(空格)当前表名
                tmpRegStr = @"(?<=(update[\s]+))[\S]+";
            }
            return tmpRegStr;
        }

        #endregion

        #region 网管服务端统一出包处理

        /// <summary>
        /// Builds a generic output message named after megType, carrying t as its payload and msg
        /// as its filled data; nothing is sent here.
        /// </summary>
        public OutputSysaniaServerGenericityMsg<T> createOutputSysaniaServerGenericityMsg<T>(PopupEventModelType popEventType, string msg, SysaniaMessageType megType, T t) where T : new()
        {
            var tmp = new OutputSysaniaServerGenericityMsg<T>(EnumToString.GetName(megType));
            tmp.PopupEventModelType = (int)popEventType;
            tmp.t = t;
            tmp.fillData(msg);
            return tmp;
        }

        /// <summary>
        /// Same as the overload above with the message type fixed to PopupEvent.
        /// </summary>
        public OutputSysaniaServerGenericityMsg<T> createOutputSysaniaServerGenericityMsg<T>(PopupEventModelType popEventType, string msg, T t) where T : new()
        {
            var tmp = new OutputSysaniaServerGenericityMsg<T>(EnumToString.GetName(SysaniaMessageType.PopupEvent));
            tmp.PopupEventModelType = (int)popEventType;
            tmp.t = t;
            tmp.fillData(msg);
            return tmp;
        }


        /// <summary>
        /// 创建前台通用模板消息，并自动发送
        /// </summary>
        /// <param name="objT"></param>
        /// <param name="device"></param>
        /// <param name="popEventType"></param>
        /// <param name="msg"></param>
        public void createSysaniaServerGenericityMsgAndSend(object objT, DeviceBase device, int tunnelId, PopupEventModelType popEventType, string msg)
        {
            // objT is typed as object, so the generic payload type is object. The tunnel index is
            // found by reverse lookup in the device's tunelIndexDic, which maps index to tunnel
            // id: with entries 1 to 101 and 2 to 205, tunnel 205 gives tunnelIndex "2". Devices
            // that are not NewAccessDevice, or tunnels missing from the map, leave tunnelIndex
            // unset by this method before the message goes to handleMessage.
            var tmp = createOutputSysaniaServerGenericityMsg(popEventType, msg, objT);
            tmp.devDi = device.di.ToString();
            tmp.devSid = device.deviceID.ToString();
            tmp.tunnelID = tunnelId.ToString();
            var tmpDevice = device as NewAccessDevice;
            if (tmpDevice != null)
            {
                if (tmpDevice.client.tunelIndexDic.ContainsValue(tunnelId))
                {
                    var enumerator = tmpDevice.client.tunelIndexDic.GetEnumerator();
                    while (enumerator.MoveNext())
                    {
                        if (enumerator.Current.Value == tunnelId)
                        {
                            tmp.tunnelIndex = enumerator.Current.Key.ToString();
                            break;
                        }
                    }
                }
            }
            handleMessage(tmp);
        }

        /// <summary>
        /// Same flow as the overload above, except the message type comes from megType instead of
        /// being PopupEvent.
        /// </summary>
        public void createSysaniaServerGenericityMsgAndSend(object objT, DeviceBase device, int tunnelId, PopupEventModelType popEventType, string msg, SysaniaMessageType megType)
        {
            var tmp = createOutputSysaniaServerGenericityMsg(popEventType, msg, megType, objT);
            tmp.devDi = device.di.ToString();
            tmp.devSid = device.deviceID.ToString();
            tmp.tunnelID = tunnelId.ToString();

            var tmpDevice = device as NewAccessDevice;
            if (tmpDevice != null)
            {
                if (tmpDevice.client.tunelIndexDic.ContainsValue(tunnelId))
                {
                    var enumerator = tmpDevice.client.tunelIndexDic.GetEnumerator();
                    while (enumerator.MoveNext())
                    {
                        if (enumerator.Current.Value == tunnelId)
                        {
                            tmp.tunnelIndex = enumerator.Current.Key.ToString();
                            break;
                        }
                    }
                }
            }
            handleMessage(tmp);
        }

        /// <summary>
        /// 处理自定义方向的Controll事件
        /// </summary>
        /// <param name="sysaniaMessageType">自动定义消息类型枚举</param>
        /// <param name="popupEventModelType">事件类型枚举</param>
        /// <param name="SDI">设备DI</param>
        /// <param name="tunnelId">通道ID</param>
        /// <param name="msg">消息主体</param>
        /// <param name="title">消息标题</param>
        public void sendSysaniaServerGenericityMsgAndSendWithInt(int sysaniaMessageType, int popupEventModelType, int SDI, int tunnelId, string msg, string title = "")
        {
            // Wired to every NewAccessDevice's sendSysaniaServerGenericityMsgAndSendWithInt event.
            // The device is the first in deviceList with di equal to SDI; when none matches
            // nothing is sent, even for message type 12, which does not otherwise use the device.
            DeviceBase tmpDevice = null;
            if (deviceList != null)
            {
                foreach (var item in deviceList.Values)
                {
                    if (item.di == SDI)
                    {
                        tmpDevice = item;
                        break;
                    }
                }
            }

            if (tmpDevice == null)
            {
                return;
            }

            // Message types 61 and 99 act only for the listed popup types (0, 4 and 500 for 61; 4
            // and 500 for 99); any other pair of codes sends nothing. The value 500 is passed
            // through as a plain cast to PopupEventModelType.
            if (sysaniaMessageType == 61)
            {
                if (popupEventModelType == 0)
                {
                    // Each progress variant reports CurrentValue 1, with msg as both the model
                    // text and the message data.
                    PriSendCurrentProgressMsgModel tmpObj = new PriSendCurrentProgressMsgModel();
                    tmpObj.CurrentValue = 1;
                    tmpObj.CurrentMsg = msg;
                    createSysaniaServerGenericityMsgAndSend(tmpObj, tmpDevice, tunnelId, PopupEventModelType.ordinary, msg);
                }
                else if (popupEventModelType == 4)
                {
                    PriSendCurrentProgressMsgModel tmpObj = new PriSendCurrentProgressMsgModel();
                    tmpObj.CurrentValue = 1;
                    tmpObj.CurrentMsg = msg;
                    createSysaniaServerGenericityMsgAndSend(tmpObj, tmpDevice, tunnelId, PopupEventModelType.PriSendCurrentProgress, msg);
                }
                else if(popupEventModelType ==500)
                {
                    PriSendCurrentProgressMsgModel tmpObj = new PriSendCurrentProgressMsgModel();
                    tmpObj.CurrentValue = 1;
                    tmpObj.CurrentMsg = msg;
                    createSysaniaServerGenericityMsgAndSend(tmpObj, tmpDevice, tunnelId, (PopupEventModelType)500, msg);
                }
            }
            else if (sysaniaMessageType == 12)
            {
                // Type 12 builds a public message whose additional text is msg and whose filled
                // data is title; tunnelId plays no part.
                var tmpPublicMsg = new MidaNo.Message.OutPut.SysaniaServerPublicMessage("弹窗事件");
                tmpPublicMsg.additionalMsg = msg;
                tmpPublicMsg.fillData(title);
                handleMessage(tmpPublicMsg);
            }
            else if (sysaniaMessageType == 99)
            {
                if (popupEventModelType == 4)
                {
                    createProgressbarMsgWithProgressBarMsgModel(tmpDevice, tunnelId, PopupEventModelType.PriSendCurrentProgress, msg);
                }
                else if (popupEventModelType == 500)
                {
                    createProgressbarMsgWithProgressBarMsgModel(tmpDevice, tunnelId, (PopupEventModelType)500, msg);
                }
            }
        }

        public void createProgressbarMsgWithProgressBarMsgModel(DeviceBase device, int tunnelId,PopupEventModelType popEventType, string msg)
        {
            // The progress bar is built as message type 99 with CurrentValue 1 and the defaults of
            // fillServerGenericityMsgAndSend: range 0 to 180 and an empty group title.
            var tmp = fillServerGenericityMsgAndSend((SysaniaMessageType)99, popEventType,
                msg, 1);
            tmp.devDi = device.di.ToString();
            tmp.devSid = device.deviceID.ToString();
            tmp.tunnelID = tunnelId.ToString();

            // Same reverse lookup of the tunnel index as in
            // createSysaniaServerGenericityMsgAndSend.
            var tmpDevice = device as NewAccessDevice;
            if (tmpDevice != null)
            {
                if (tmpDevice.client.tunelIndexDic.ContainsValue(tunnelId))
                {
                    var enumerator = tmpDevice.client.tunelIndexDic.GetEnumerator();
                    while (enumerator.MoveNext())
                    {
                        if (enumerator.Current.Value == tunnelId)
                        {
                            tmp.tunnelIndex = enumerator.Current.Key.ToString();
                            break;
                        }
                    }
                }
            }
            handleMessage(tmp);
        }

        OutputSysaniaServerGenericityMsg<ProgressBarMsgModel> fillServerGenericityMsgAndSend(SysaniaMessageType sysaniaMessageType, PopupEventModelType eventModelType,
         string progressText, int progressCurrentValue = 1, string progressGroupTitle = "", int progressMax = 180, int progressMin = 0)
        {
            // Builds and returns the message without sending it; the caller adds device and tunnel
            // fields and passes it to handleMessage. With the defaults the bar shows value 1 in
            // the range 0 to 180, and progressText is both the bar text and the message data.
            var tmpMsg = new MidaNo.Message.OutPut.OutputSysaniaServerGenericityMsg<MidaNo.Message.MsgModle.ProgressBarMsgModel>(EnumToString.GetName(sysaniaMessageType));

            tmpMsg.PopupEventModelType = (int)eventModelType;

            tmpMsg.t = new MidaNo.Message.MsgModle.ProgressBarMsgModel();
            tmpMsg.t.Maximum = progressMax;
            tmpMsg.t.Minimum = progressMin;
            tmpMsg.t.CurrentValue = progressCurrentValue;
            tmpMsg.t.GroupTitle = progressGroupTitle;
            tmpMsg.t.Text = progressText;


            tmpMsg.fillData(progressText);
            return tmpMsg;
        }

        #endregion

        /// <summary>
        /// 这个是万能解决方案，等功能都添加完毕后，慢慢把其他功能迁移过来
        /// </summary>
        /// <param name="factory"></param>
        private void handlerNewAccessNonRequestFactory(NewAccessNonRequestFactoryBase factory)
        {
            // Handles factories whose packages can target a device directly as well as through a
            // tunnel. A region tree output goes through the throttled sendRegionTree instead of
            // straight to handleMessage.
            if (factory.OutPutMessage != null)
            {
                if (factory.OutPutMessage is OutputRegionTreeMessage)//如果是地区树
                {
                    sendRegionTree();
                }
                else //否则发送普通信息
                {

                    handleMessage(factory.OutPutMessage);
                }
            }

            if (factory.haveRequest)
            {
                // foreach casts each element to SendTunnelPackage, so any other element type in
                // requestList throws InvalidCastException.
                foreach (SendTunnelPackage item in factory.requestList)
                {
                    // With communicationMode above 0 and both device fields set, devDid is parsed
                    // as hexadecimal into the deviceList key: "1A2B" gives 6699. Text that is not
                    // hexadecimal throws from long.Parse. An offline device drops the package
                    // without a log line, while a missing one is logged.
                    if (item.communicationMode > 0 && !string.IsNullOrWhiteSpace(item.devSid) && !string.IsNullOrWhiteSpace(item.devDid)) //走设备发送渠道
                    {
                        var tmpDevice = getCurrentDevice(long.Parse(item.devDid, NumberStyles.AllowHexSpecifier));
                        if (tmpDevice != null && tmpDevice is NewAccessDevice)
                        {
                            var tmpD = tmpDevice as NewAccessDevice;
                            if (tmpD.Online)
                            {
                                tmpD.sendData(1, item);
                            }
                        }
                        else
                        {
                            Logger.Info(string.Format("发送联动指令时，设备不存在！ID：0x{0}", item.devDid));
                        }
                    }
                    else
                    {
                        // Otherwise the package goes through its tunnel, which is cached in
                        // tunnelDic after the first service lookup. It is sent when the tunnel's
                        // device is an online NewAccessDevice whose tunelIndexDic contains the
                        // tunnel's index, logged when that device is offline or lacks the index,
                        // and skipped silently when the device is missing or of another type.
                        AccessTunnel tunnel = null;
                        if (tunnelDic.ContainsKey(item.tunnelId))
                        {
                            tunnel = tunnelDic[item.tunnelId];
                        }
                        else
                        {
                            tunnel = AccessTunnelService.Instance.getById(item.tunnelId);
                            if (tunnel != null)
                            {
                                tunnelDic.TryAdd(item.tunnelId, tunnel);
                            }
                        }
                        if (tunnel != null)
                        {
                            var tmpDevice = getCurrentDevice(tunnel.devId);

                            if (tmpDevice != null && tmpDevice is NewAccessDevice)
                            {
                                var tmpD = tmpDevice as NewAccessDevice;
                                if (tmpD.Online && tmpD.client.tunelIndexDic.ContainsKey(tunnel.tunnelIndex))
                                {
                                    tmpD.sendData(tunnel, item);
                                }
                                else
                                {
                                    Logger.Debug(string.Format("忽略设备：{0} 通道索引：{1} 通道ID：{2} 的指令包：{3}", tmpD.deviceName, tunnel.tunnelIndex, tunnel.id, item.packageName + " --- " + item.packType));
                                }
                            }
                        }
                        else
                        {
                            Logger.Debug("发送指令包时不存在指定的通道号，指令包发送失败！");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 处理WEB端提交的请求
        /// </summary>
        /// <param name="factory"></param>
        private void handlerNewAccessRequestFactory(NewAccesstRequestFactoryBase factory)
        {
            // Also installed as reqquestFactoryHandler on every NewAccessDevice, so devices hand
            // their own factories back here. Unlike handlerNewAccessNonRequestFactory, every
            // package goes through its tunnel, and a tunnel that cannot be found is skipped
            // without a log line.
            if (factory.OutPutMessage != null)
            {
                if (factory.OutPutMessage is OutputRegionTreeMessage)//如果是地区树
                {
                    sendRegionTree();
                }
                else //否则发送普通信息
                {

                    handleMessage(factory.OutPutMessage);
                }
            }
            if (factory.haveRequest)
            {
                foreach (SendTunnelPackage item in factory.requestList)
                {
                    AccessTunnel tunnel = null;
                    if (tunnelDic.ContainsKey(item.tunnelId))
                    {
                        tunnel = tunnelDic[item.tunnelId];
                    }
                    else
                    {
                        tunnel = AccessTunnelService.Instance.getById(item.tunnelId);
                        if (tunnel != null)
                        {
                            tunnelDic.TryAdd(item.tunnelId, tunnel);
                        }
                    }
                    if (tunnel != null)
                    {
                        var tmpDevice = getCurrentDevice(tunnel.devId);
                        if (tmpDevice != null && tmpDevice is NewAccessDevice)
                        {
                            var tmpD = tmpDevice as NewAccessDevice;
                            if (tmpD.Online && tmpD.client.tunelIndexDic.ContainsKey(tunnel.tunnelIndex))
                            {
                                tmpD.sendData(tunnel, item);
                                Logger.Debug("设备 " + tmpDevice.deviceID + "已发送指令");
                            }
                            else
                            {
                                Logger.Debug("设备不在线无法发送指令：" + tmpDevice.deviceID);
                            }
                        }
                        else
                        {
                            Logger.Debug("无法查询到当前设备 " + tunnel.devId + " ，无法发送指令");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Tunnel rows by tunnel id, filled lazily by the send paths from AccessTunnelService. In
        /// this class an entry is removed when a delete on access_tunnel by TUNNEL_ID is seen, and
        /// existing entries are not refreshed.
        /// </summary>
        public ConcurrentDictionary<int, AccessTunnel> tunnelDic { get; private set; }

        /// <summary>
        /// 这个只是部分业务，请求优先级中的业务！！！
        /// </summary>
        /// <param name="factory"></param>
        private void handlerRequestFactory(RequestFactoryBase factory)
        {
            // Applies the factory's effects in a fixed order: extended processing sends its
            // toBeSent tunnel packages, then device deletion, addition and network update change
            // deviceList, then the output message goes out, and last the requests are queued on
            // devices. Because the device changes come first, requests and messages from the same
            // factory see the updated cache.
            if (factory.isExtendTheProcessing())
            {
                factory.extendTheProcessing();

                if (factory.toBeSent != null && factory.toBeSent.Count > 0)
                {
                    SendTunnelPackage tmpPackage = null;
                    // Only SendTunnelPackage items are sent; other items are skipped, and so are
                    // packages whose tunnel or device is missing, offline or lacks the tunnel
                    // index, all without logging.
                    foreach (var item in factory.toBeSent)
                    {
                        if (item is SendTunnelPackage)
                        {
                            tmpPackage = (SendTunnelPackage)item;

                            AccessTunnel tunnel = null;
                            if (tunnelDic.ContainsKey(tmpPackage.tunnelId))
                            {
                                tunnel = tunnelDic[tmpPackage.tunnelId];
                            }
                            else
                            {
                                tunnel = AccessTunnelService.Instance.getById(tmpPackage.tunnelId);
                                if (tunnel != null)
                                {
                                    tunnelDic.TryAdd(tmpPackage.tunnelId, tunnel);
                                }
                            }
                            if (tunnel != null)
                            {

                                var tmpDevice = getCurrentDevice(tunnel.devId);
                                if (tmpDevice != null)
                                {
                                    if (tmpDevice is NewAccessDevice)
                                    {
                                        var tmpD = tmpDevice as NewAccessDevice;
                                        if (tmpD.Online && tmpD.client.tunelIndexDic.ContainsKey(tunnel.tunnelIndex))
                                        {
                                            tmpD.sendData(tunnel, tmpPackage);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            if (factory.deleteDevice)//如果工厂删除设备
            {
                // Only the first id in requestIDList is deleted; the entry leaves the cache before
                // onDeleteDevice runs.
                if (factory.requestIDList.Count > 0)
                {
                    var tmpDevice = getCurrentDevice(factory.requestIDList[0]);
                    if (tmpDevice != null)
                    {
                        DeviceBase tmpD;
                        deviceList.TryRemove(tmpDevice.deviceID, out tmpD);
                        //没关闭设备连接，可能会发生一个数据包，没更新设备列表，导致设备还存在的问题
                        tmpDevice.onDeleteDevice();
                    }
                }
            }
            if (factory.AddDevice) //如果工厂新增设备
            {
                // The added device is taken to be the row with the highest DEVICE.DI, the first
                // row of the descending order; the left joins keep devices that have no cabin or
                // access row.
                var dt = DataBaseRequestHandleCenter.Instance.localRequestDataTable(string.Format("SELECT first 1 *  from device left join CABIN_DEV on DEVICE.DI=CABIN_DEV.di left join ACCESS_DEV on ACCESS_DEV.DI=DEVICE.DI  order by device.di desc"));
                if (dt != null)
                {
                    if (dt.Rows.Count > 0)
                    {
                        var tmpdevice = DeviceFactory.CreateDeviceBase(dt.Rows[0]);
                        // An entry already under the same deviceID is removed and, for a
                        // NewAccessDevice, its client disposed before the new object is added, so
                        // the old connection object does not stay in the cache.
                        if (deviceList.ContainsKey(tmpdevice.deviceID))
                        {
                            DeviceBase tmpD = null;
                            deviceList.TryRemove(tmpdevice.deviceID, out tmpD);
                            if (tmpD != null)
                            {
                                if (tmpD is NewAccessDevice)
                                {
                                    ((NewAccessDevice)tmpD).client.Dispose();
                                }
                            }
                        }
                        deviceList.TryAdd(tmpdevice.deviceID, tmpdevice);
                        // The same four callbacks are wired here as in getAllDeviceList and the
                        // network update branch; without them the device could not route its
                        // factories, key changes, tunnel packets or generic messages back to this
                        // class.
                        if (tmpdevice is NewAccessDevice)
                        {
                            ((NewAccessDevice)tmpdevice).reqquestFactoryHandler = handlerNewAccessRequestFactory;

                            ((NewAccessDevice)tmpdevice).NewAccessDeviceAction += updateDeviceListKey;

                            ((NewAccessDevice)tmpdevice).sendBasckPackageByTunnelId += sendBasckPackageByTunnelId;

                            ((NewAccessDevice)tmpdevice).sendSysaniaServerGenericityMsgAndSendWithInt += sendSysaniaServerGenericityMsgAndSendWithInt;
                        }

                        tmpdevice.onAddDevice();
                    }
                }
            }
            if (factory.updateDeviceIp) //更新了设备网络信息
            {
                // requestIDList must hold at least one id and that id must be cached: an empty
                // list or a missing device throws before the query runs. The di is placed into the
                // SQL text by string.Format.
                var tmpDevice = getCurrentDevice(factory.requestIDList[0]);

                var dt = DataBaseRequestHandleCenter.Instance.localRequestDataTable(string.Format("SELECT first 1 *  from device left join CABIN_DEV on DEVICE.DI=CABIN_DEV.di left join ACCESS_DEV on ACCESS_DEV.DI=DEVICE.DI where DEVICE.DI='{0}'  order by device.di desc", tmpDevice.di));

                if (dt != null)
                {
                    if (dt.Rows.Count > 0)
                    {
                        var tmpdevice = DeviceFactory.CreateDeviceBase(dt.Rows[0]);
                        if (deviceList.ContainsKey(tmpdevice.deviceID))
                        {
                            DeviceBase tmpD = null;
                            deviceList.TryRemove(tmpdevice.deviceID, out tmpD);
                            if (tmpD != null)
                            {
                                if (tmpD is NewAccessDevice)
                                {
                                    ((NewAccessDevice)tmpD).client.Dispose();
                                }
                            }
                        }
                        // If another thread added the key after the removal above, TryAdd fails
                        // and the indexer overwrites that entry with the reloaded device.
                        if (!deviceList.TryAdd(tmpdevice.deviceID, tmpdevice))
                        {
                            deviceList[tmpdevice.deviceID] = tmpdevice;
                        }
                        if (tmpdevice is NewAccessDevice)
                        {
                            ((NewAccessDevice)tmpdevice).reqquestFactoryHandler = handlerNewAccessRequestFactory;

                            ((NewAccessDevice)tmpdevice).NewAccessDeviceAction += updateDeviceListKey;

                            ((NewAccessDevice)tmpdevice).sendBasckPackageByTunnelId += sendBasckPackageByTunnelId;

                            ((NewAccessDevice)tmpdevice).sendSysaniaServerGenericityMsgAndSendWithInt += sendSysaniaServerGenericityMsgAndSendWithInt;
                        }

                        tmpdevice.onAddDevice();
                    }
                }
            }
            if (factory.OutPutMessage != null)//如果是地区树
            {
                if (factory.OutPutMessage is OutputRegionTreeMessage)
                {
                    sendRegionTree();
                }
                else //否则发送普通信息
                {

                    handleMessage(factory.OutPutMessage);
                }
            }
            // bAllController sends to every online AccessDevice, each with its own request built
            // by factory.getRequest, and requestIDList is not used; otherwise each listed id gets
            // a queued request, a local answer, or both, depending on SupportAddRequest and
            // HandleRequestInLocal.
            if (factory.bAllController) //如果工厂指定给所有控制器请求
            {
                foreach (var dev in deviceList.Values)
                {
                    if (dev is AccessDevice && dev.Online)
                    {
                        dev.addRequest(factory.getRequest(dev));
                    }
                }
            }
            else if (factory.haveRequest)
            {
                var enumerator = factory.requestIDList.GetEnumerator();
                while (enumerator.MoveNext())
                {
                    DeviceBase tmpD = getCurrentDevice(enumerator.Current);
                    if (tmpD != null)
                    {
                        if (tmpD.SupportAddRequest)
                        {
                            tmpD.addRequest(factory.getRequest(tmpD));
                        }
                        if (tmpD.HandleRequestInLocal)
                        {
                            // A local answer is sent straight away; a null result sends nothing.
                            var tmpM = tmpD.handleLocalRequest();
                            if (tmpM != null)
                            {
                                handleMessage(tmpM);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 是否有需要发送区域树信息还未发出
        /// </summary>
        public bool haveUnSendRegionTree { get; private set; }

        /// <summary>
        /// 是发送跟新的树还是在等待一段时间发送树
        /// </summary>
        public void sendRegionTree()
        {
            // Throttles region tree messages. Trace: the first call finds a huge interval, sends,
            // and sets the wait to 1 s; a call 0.3 s later fails 0.3 > 1, leaves
            // haveUnSendRegionTree true and raises the wait to 5; a call 2 s after the send fails
            // 2 > 5 and drops the wait back to 1; a call at 3 s passes and sends. A skipped tree
            // is not resent by this class.
            TimeSpan lastSendInterVal = new TimeSpan(DateTime.Now.Ticks - lastSendTime.Ticks);
            double totalSecond = Convert.ToDouble(lastSendInterVal.TotalSeconds);
            haveUnSendRegionTree = true;
            if (totalSecond > lastTimewait)
            {
                OutputRegionTreeMessage msgTree = new OutputRegionTreeMessage();
                handleMessage(msgTree);
                lastSendTime = DateTime.Now;
                haveUnSendRegionTree = false;
            }
            if (totalSecond < 1)//发送太快60115线程假死
            {
                lastTimewait = 5;
            }
            else
            {
                lastTimewait = 1;
            }
        }

        /// <summary>
        /// 根据通道ID发包
        /// </summary>
        /// <param name="tunnelId"></param>
        public bool sendBasckPackageByTunnelId(int tunnelId, SendBase sendBase)
        {
            // Wired to every NewAccessDevice's sendBasckPackageByTunnelId event. The first
            // NewAccessDevice whose tunelIndexDic holds tunnelId as a value gets the package, with
            // its header's targetTunnelIndex set in place to that key: with an entry 3 to 42,
            // tunnel 42 goes out with target index 3. The device's online state is not checked,
            // and false means no device maps the tunnel.
            if (deviceList != null && deviceList.Count > 0)
            {
                foreach (var item in deviceList.Values)
                {
                    if (item is NewAccessDevice)
                    {
                        var tmpTunnel = ((NewAccessDevice)item).client.tunelIndexDic;
                        if (tmpTunnel != null && tmpTunnel.ContainsValue(tunnelId))
                        {
                            var tmpEunm = tmpTunnel.GetEnumerator();
                            while (tmpEunm.MoveNext())
                            {
                                if (tmpEunm.Current.Value == tunnelId)
                                {
                                    sendBase.header.targetTunnelIndex = tmpEunm.Current.Key;
                                    return (((NewAccessDevice)item).client.sendData(sendBase));
                                }
                            }
                        }
                    }
                }
            }
            return false;
        }

        public bool haveMessage
        {
            get
            {
                // Reads the count without rwlocker, so a true answer can be followed by null from
                // getMessage when another caller drained the list first.
                if (eventList.Count > 0)
                {
                    return true;
                }
                return false;
            }
        }

        public OutPutMessageBase getMessage()
        {
            OutputEventMessage msg = null;

            // All pending events go into one OutputEventMessage, filled before the list is
            // cleared; holding the lock keeps addEvent from adding between those two steps. An
            // empty list gives null.
            lock (rwlocker)
            {
                if (eventList.Count > 0)
                {
                    msg = new OutputEventMessage();
                    msg.fillData(eventList);
                    eventList.Clear();
                }
            }
            return msg;
        }

        /// <summary>
        /// 添加设备事件
        /// </summary>
        /// <param name="currentList">如果是list则是event列表，如果是单个事件则增加单个事件</param>
        private void addEvent(object currentList)
        {
            // Accepts either a list of events or a single event; any other object is stored
            // nowhere but is still published. Publish is called while rwlocker is held, and for a
            // list it receives the original list, duplicates included.
            lock (rwlocker)
            {
                if (currentList is List<ReportEventInfo>)
                {
                    var tmp = new List<ReportEventInfo>();

                    foreach (var item in (currentList as List<ReportEventInfo>))
                    {
                        // Within one incoming list, the first event for each pair of device di and
                        // evtType is kept and later ones are dropped. Events with a null device or
                        // sysaniaEvent never match, so they are always kept. Events already
                        // waiting in eventList are not compared.
                        if (tmp.FindIndex(new System.Predicate<ReportEventInfo>((ReportEventInfo obj) =>
                        {
                            if (obj.device != null && obj.sysaniaEvent != null && item.device != null && item.sysaniaEvent != null)
                            {
                                if (obj.device.di == item.device.di && obj.evtType == item.evtType)
                                {
                                    return true;
                                }
                                return false;
                            }
                            return false;
                        })) < 0)
                        {
                            tmp.Add(item);
                        }
                    }
                    // Example: an incoming list with A (di 5, type 1), B (di 5, type 1) and C (di
                    // 5, type 2) adds A and C to eventList.
                    eventList.AddRange(tmp);
                }
                else if (currentList is ReportEventInfo)
                {
                    eventList.Add(currentList as ReportEventInfo);
                }
                //丢到发布消息列表，但是可能导致结果系统奔溃
                EventAggregator.Instance.GetEvent<PublishEvents>().Publish(currentList);
            }
        }

        /// <summary>
        /// 加载udp报文监听
        /// </summary>
        /// <returns></returns>
        public bool loadDeviceServices()
        {
            // Binds the UDP port on every local address; a failure such as a port already in use
            // is logged, returns false and starts no receive thread. The receive thread loads the
            // device cache before reading any datagram.
            bool ok = true;

            try
            {
                udpServer = new UdpClient(new IPEndPoint(IPAddress.Any, udpPort));

                Thread t = new Thread(handleUdpService);
                t.IsBackground = true;
                t.Start();
            }
            catch (Exception ex)
            {
                ok = false;
                Logger.Exception(ex);
            }
            return ok;
        }

        /// <summary>
        /// 获取所有设备列表
        /// </summary>
        public void getAllDeviceList()
        {
            // Rebuilds the cache from the database; the cache is emptied first, so lookups during
            // the reload can miss devices, and a null table throws at the enumerator. Rows
            // DeviceFactory cannot turn into a device are skipped. A second row with an already
            // cached deviceID is not added, but its callbacks are still wired and its onAddDevice
            // still runs.
            deviceList.Clear();

            var dt = DataBaseRequestHandleCenter.Instance.localRequestDataTable(string.Format("SELECT * from device left join CABIN_DEV on DEVICE.DI=CABIN_DEV.di left join ACCESS_DEV on ACCESS_DEV.DI=DEVICE.DI"));

            var enumerator = dt.Rows.GetEnumerator();
            while (enumerator.MoveNext())
            {
                var dev = DeviceFactory.CreateDeviceBase((DataRow)enumerator.Current);
                if (dev != null)
                {
                    deviceList.TryAdd(dev.deviceID, dev);

                    if (dev is NewAccessDevice)
                    {
                        ((NewAccessDevice)dev).reqquestFactoryHandler = handlerNewAccessRequestFactory;

                        ((NewAccessDevice)dev).NewAccessDeviceAction += updateDeviceListKey;

                        ((NewAccessDevice)dev).sendBasckPackageByTunnelId += sendBasckPackageByTunnelId;

                        ((NewAccessDevice)dev).sendSysaniaServerGenericityMsgAndSendWithInt += sendSysaniaServerGenericityMsgAndSendWithInt;
                    }

                    dev.onAddDevice();
                }
            }
        }

        public DeviceBase getCurrentDevice(long did)
        {
            // Dictionary lookup by deviceID; an absent key gives null. Passing an int selects the
            // other overload, which scans by di, so the argument type decides how the device is
            // found: 5 finds di 5, 5L finds key 5.
            try
            {
                DeviceBase tmpDevice;
                deviceList.TryGetValue(did, out tmpDevice);
                return tmpDevice;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Moves a device to a new key when its identity changes, raised through
        /// NewAccessDeviceAction. Both keys go through Convert.ToInt64, and the move happens only
        /// when the old key exists and the new one does not, so moving 100 to 200 while 200 is
        /// already cached changes nothing. The action argument is not read.
        /// </summary>
        public void updateDeviceListKey(NewAccessDeviceActionType action, object objOld, object objNew)
        {
            Logger.Debug(string.Format("更新缓存{0} 到 {1}2", objOld, objNew));
            if (deviceList != null)
            {
                if (deviceList.ContainsKey(Convert.ToInt64(objOld)) && !deviceList.ContainsKey(Convert.ToInt64(objNew)))
                {
                    DeviceBase device = null;

                    if (deviceList.TryRemove(Convert.ToInt64(objOld), out device))
                    {
                        Logger.Debug(string.Format("更新缓存{0} 到 {1}3", objOld, objNew));
                        deviceList[Convert.ToInt64(objNew)] = device;
                    }
                }
            }
        }

        /// <summary>
        /// Linear scan returning the first device with the given di, or null.
        /// </summary>
        public DeviceBase getCurrentDevice(int di)
        {
            foreach (var item in deviceList.Values)
            {
                if (item.di == di)
                {
                    return item;
                }
            }
            return null;
        }

        /// <summary>
        /// Matches a cabin device by remote address text and by NumInt; handleData passes the
        /// frame's device code as port, so NumInt is compared with that code.
        /// </summary>
        public DeviceBase getCurrentXinChenDevice(string ip, int port)
        {
            foreach (var item in deviceList.Values)
            {
                if (item is XinChenCabinDevice)
                {
                    var tmp = item as XinChenCabinDevice;
                    if (tmp.ip == ip && port == tmp.NumInt)
                    {
                        return tmp;
                    }
                }
            }
            return null;
        }

        private PackageBase CreatePackage(byte[] buff, int length)
        {
            // A zero result from PreparePackage rejects the buffer. Access devices whose identity
            // exceeds DeviceFactory.NewVersionFlag are parsed as FourG. Other device types give null,
            // and the caller then drops the packet.
            if (ImportDll.PreparePackage(buff, length) == 0)
            {
                return null;
            }
            switch (ImportDll.GetDeviceType(buff))
            {
                case (byte)DeviceType.CabinDevice:
                    {
                        return new CabinDeviceOperation().getPackage(buff);
                    }
                case (byte)DeviceType.AccessDevice:
                    {
                        if (ImportDll.GetDeviceIdent(buff) > DeviceFactory.NewVersionFlag)
                        {
                            return new FourGAccessDeviceOperation().getPackage(buff);
                        }
                        return new AccessDeviceOperation().getPackage(buff);
                    }
                default:
                    return null;
            }
        }

        #region

        /// <summary>
        /// 校验和
        /// </summary>
        /// <returns></returns>
        private int CheckSum(byte[] Buffer, int StartP, int EndP)
        {
            // Sums the bytes from StartP to EndP, both inclusive, as unsigned values without
            // wrapping: bytes 0x10, 0x20 and 0x30 give 0x60.
            int nsum = 0;
            for (int i = StartP; i <= EndP; i++)
            {
                nsum += (System.Convert.ToInt32(Buffer[i]));
            }
            return nsum;
        }

        /// <summary>
        /// 壁挂柜通讯数据校验
        /// </summary>
        /// <param name="buff"></param>
        /// <param name="len"></param>
        /// <returns></returns>
        private bool checkData(byte[] buff, int len)
        {
            // Validates a wall cabinet frame and unescapes it in place in buff. The received
            // length must be exactly 17 before unescaping; len then becomes a local count that
            // shrinks with each escape removed, while the caller's length stays 17.
            byte tmp;
            int nCheckSum;

            try
            {
                //固定长度 17
                if (len != 17)
                {
                    return false;
                }

                // Each escape pair is collapsed by shifting the rest of the frame left by one: BE
                // BF becomes B7 and BE BD becomes BE. A 17-byte frame with one such pair ends up
                // as 16 bytes, the old last byte left duplicated just past the new end. The loop
                // bound follows the shrinking len, and the first byte is never taken as the start
                // of a pair.
                for (int i = 1; i < len - 1; i++)
                {

                    if ((buff[i] == 0xbe) && (buff[i + 1] == 0xbf))
                    {
                        buff[i] = 0xb7;

                        for (int j = i + 1; j < len - 1; j++)
                        {
                            buff[j] = buff[j + 1];
                        }

                        len--;
                    }
                    else if ((buff[i] == 0xbe) && (buff[i + 1] == 0xbd))
                    {
                        for (int j = i + 1; j < len - 1; j++)
                        {
                            buff[j] = buff[j + 1];
                        }

                        len--;
                    }
                }

                //替换完才计算累加和

                tmp = buff[0];
                // After unescaping, the frame must begin and end with B7.
                if (tmp != 0xB7)        //0xB7
                {
                    return false;
                }

                tmp = buff[len - 1];
                if (tmp != 0xB7)        //0xB7
                {
                    return false;
                }

                // The checksum sits in the two bytes before the end marker, high byte first, and
                // covers everything between the start marker and the checksum; for a 17-byte frame
                // with no escapes that is bytes 1 to 13 compared with bytes 14 and 15.
                nCheckSum = (((Int16)buff[len - 3]) << 8) + (Int16)buff[len - 2];
                if (CheckSum(buff, 1, len - 4) != nCheckSum)
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                Logger.Exception("TCP检查校验出错", ex);
                return false;
            }

            return true;
        }

        private DateTime getEventDateTime(byte[] data)
        {
            // Decodes the event time packed into a big-endian 32-bit word at bytes 9 to 12 of the
            // unescaped frame: seconds in bits 0 to 5, minutes 6 to 11, hour 12 to 16, day 17 to
            // 21, month 22 to 25 and year 26 to 31.
            DateTime date = DateTime.Now;

            int tmp = 0, m = 0, s = 0, d = 0, h = 0, mon = 0, y = 0;

            int cur = 9;

            for (int i = 0; i < 4; i++)
            {
                tmp = (tmp << 8) + data[cur++];
            }

            // The masks keep each field non-negative even when a top byte of 0x80 or more makes
            // tmp negative.
            s = tmp & 0x3F;
            m = (tmp >> 6) & 0x3F;
            h = (tmp >> 12) & 0x1F;
            d = (tmp >> 17) & 0x1F;
            mon = (tmp >> 22) & 0x0F;
            y = (tmp >> 26) & 0x3F;
            // The six-bit year field is at most 63, so 2000 is always added and the year runs from
            // 2000 to 2063.
            if (y < 2000)
            {
                y += 2000;
            }

            // Field values the format cannot hold (month 0 or 13 to 15, day 0, hour 24 to 31,
            // minute or second 60 to 63) leave the time of receipt.
            if (!DateTime.TryParseExact(y.ToString().PadLeft(4, '0') + "-" + mon.ToString().PadLeft(2, '0')
                    + "-" + d.ToString().PadLeft(2, '0') + " "
                    + h.ToString().PadLeft(2, '0') + ":" + m.ToString().PadLeft(2, '0') + ":" + s.ToString().PadLeft(2, '0'),
                    "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.None, out date))
            {
                // A day past the end of its month, such as 31 in a 30-day month, also fails the
                // parse and gives the time of receipt.
                date = DateTime.Now;
            }

            return date;
        }

        private void handleData(object obj)
        {
            // Serves one TCP connection on a pool thread. Each Read is taken as one whole frame:
            // checkData needs exactly 17 bytes, so a frame split over two reads, or two frames in
            // one read, fail the check and are dropped without a log line. While RunApplication is
            // false nothing is read. A read of zero bytes means the peer closed, which ends the
            // loop.
            TcpClient client = obj as TcpClient;
            if (client == null)
            {
                return;
            }
            using (NetworkStream stream = client.GetStream())
            {
                while (true)
                {
                    if (!ApplicationInfo.RunApplication)
                    {
                        Thread.Sleep(1000);
                        continue;
                    }
                    byte[] bytes = new byte[1024];
                    int length = stream.Read(bytes, 0, bytes.Length);
                    if (length == 0)
                    {
                        client.Close();
                        break;
                    }
                    if (checkData(bytes, length))
                    {
                        Logger.Info(BitConverter.ToString(bytes, 0, length));
                        // Offsets refer to the frame as unescaped in place by checkData. The
                        // device code is bytes 2 and 3, high byte first; byte 13 holds the
                        // direction in its top two bits and the event in its low six, so 0x85
                        // gives direction 2 and event 5, reported as event code 0x2005.
                        int idCode = (bytes[2] << 8) + bytes[3], direct = ((bytes[13] >> 6) & 0x03), evt = bytes[13] & 0x3F;
                        DateTime date = getEventDateTime(bytes);
                        // The sender's address text before the colon of the endpoint, together
                        // with the device code, selects the cabin device; frames from devices not
                        // in the cache go no further than the log line above.
                        DeviceBase currentDevice = getCurrentXinChenDevice(((IPEndPoint)client.Client.RemoteEndPoint).ToString().Split(':')[0], idCode);
                        if (currentDevice != null)
                        {
                            DEVICE_EVENT ev = new DEVICE_EVENT();

                            // The timestamp digits are read as hexadecimal, so each decimal digit
                            // becomes one hex digit: the text 12 would give 0x12, which is 18.
                            ev.EventTime = System.Convert.ToInt64(date.ToString("yyyyMMddHHmmss"), 16);

                            ReportEventInfo eve = ReportInfoFactory.Instance.generateEvent(currentDevice, ev, evt + 0x2000);

                            if (eve != null)
                            {
                                // The event goes to addEvent and its insert command to the
                                // database as separate pool items, so their order is not fixed.
                                ThreadPool.QueueUserWorkItem(addEvent, eve);
                                ThreadPool.QueueUserWorkItem(NormeTec.DataBaseRequestHandleCenter.Instance.localInsertDataBase, eve.eventGenerateCommand());
                            }

                            Logger.Info(string.Format("IP：{0}、设备编号：{1}、时间:{2}、事件号:{3}、方向{4}", client.Client.RemoteEndPoint, idCode, date, evt, direct));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Created by loadXinChenDeviceServices; handleXinChenTcpServices accepts connections from
        /// it.
        /// </summary>
        public TcpListener xinChenListener { get; private set; }

        public bool loadXinChenDeviceServices()
        {
            // Listens on every local address at SysaniaServerInfo.XinChenDeviceClientPort; on
            // failure it logs and returns false without starting the accept thread.
            bool ok = true;

            try
            {
                xinChenListener = new TcpListener(IPAddress.Any, SysaniaServerInfo.XinChenDeviceClientPort);
                xinChenListener.Start();

                Thread t = new Thread(handleXinChenTcpServices);
                t.IsBackground = true;
                t.Start();
            }
            catch (Exception ex)
            {
                ok = false;
                Logger.Exception(ex);
            }
            return ok;
        }

        /// <summary>
        /// 启动接收报文服务
        /// </summary>
        private void handleXinChenTcpServices()
        {
            // Accepts one connection at a time and hands each to the thread pool, so a slow device
            // does not hold up the others. While RunApplication is false no connection is accepted
            // and new clients wait in the listener's backlog.
            while (true)
            {
                if (!ApplicationInfo.RunApplication)
                {
                    Thread.Sleep(1000);
                    continue;
                }
                TcpClient client = xinChenListener.AcceptTcpClient();
                // With this timeout, a Read in handleData that receives nothing for 10 seconds
                // throws instead of blocking; that, or a failed read, ends the connection.
                client.ReceiveTimeout = 10000;//10秒无响应
                ThreadPool.QueueUserWorkItem(state =>
                {
                    try
                    {
                        handleData(client);
                    }
                    catch (Exception ex)
                    {
                        // Any exception from handleData, including a read timeout, is logged and
                        // the client is closed.
                        Logger.Exception(ex);
                        client.Close();
                    }
                });
            }
        }

        /// <summary>
        /// Hand-off from the receive thread to the package thread; each item is one datagram with
        /// its sender.
        /// </summary>
        private ConcurrentQueue<DataModel> dataQueue = new ConcurrentQueue<DataModel>();

        /// <summary>
        /// An AutoResetEvent folds several Set calls into one wake-up, which is why doHandlePackage
        /// drains the whole queue each time it wakes.
        /// </summary>
        private AutoResetEvent _signalQueue;
        private void doHandlePackage()
        {
            // One 1500-byte working buffer is reused for every datagram: the datagram is copied to
            // its start, parsed there, and a reply is sent from its first sendBackLength bytes. It
            // is not cleared between datagrams, so bytes past the current length hold older data.
            byte[] buff = new byte[1500];
            List<DataModel> queueProcess;

            while (true)
            {
                try
                {
                    _signalQueue.WaitOne(-1);

                    // Items are moved into a local list first; datagrams arriving during
                    // processing are handled on the next wake-up.
                    queueProcess = new List<DataModel>();

                    while (!dataQueue.IsEmpty)
                    {
                        DataModel item = null;
                        if (dataQueue.TryDequeue(out item))
                        {
                            queueProcess.Add(item);
                        }
                    }


                    var e = queueProcess.GetEnumerator();
                    while (e.MoveNext())
                    {
                        //处理整个队列中的数据

                        DataModel model = e.Current;


                        // These two checks only log; a null buffer is stopped by the next check,
                        // while a null endpoint is carried on.
                        if (model.buffer == null || model.buffer.Length == 0)
                        {
                            Logger.Error("model.buffer错误");
                        }
                        if (model.remoteIpEndPoint == null || model.remoteIpEndPoint.Address == null)
                        {
                            Logger.Error("model.remoteIpEndPoint 错误");
                        }

                        // Datagrams larger than the working buffer are skipped.
                        if (model.buffer == null || model.buffer.Length > buff.Length)
                        {
                            Logger.Error("model.buffer长度超出接收缓冲区");
                            continue;
                        }

                        model.buffer.CopyTo(buff, 0);

                        var package = CreatePackage(buff, model.buffer.Length);

                        // The identity is read from the buffer even when no package was built.
                        long id = ImportDll.GetDeviceIdent(buff);

                        if (package != null)
                        {
                            //设置请求队列回掉
                            try
                            {
                                package.handleRequestAction = handleRequest;
                                var tmpDevice = getCurrentDevice(id);

                                // Packets other than registrations are ignored unless their device
                                // is cached and online, so an unknown or offline device must
                                // register before its data is handled.
                                if (!(package is RegisterPackage) && (tmpDevice == null || !tmpDevice.Online))
                                {
                                    continue;//不是注册包，则不处理
                                }

                                if (tmpDevice != null)
                                {
                                    //修复某些数据不完整的问题    

                                    if (tmpDevice.buffer == null)
                                    {
                                        tmpDevice.buffer = new byte[1500];
                                        buff.CopyTo(tmpDevice.buffer, 0);
                                    }

                                    if (model.remoteIpEndPoint != null)
                                    {
                                        tmpDevice.currentIP = model.remoteIpEndPoint.Address.ToString();
                                    }
                                }


                                package.startHandbuffer(tmpDevice, model.buffer.Length);
                            }
                            catch (Exception ex)
                            {
                                Logger.Exception("startHandbuffer", ex);//接收不完整的包，可能会导致这里崩溃。

                                // On OutOfMemoryException with restartAction set, the action runs
                                // and the loop over the batch stops, so the rest of the already
                                // dequeued batch is dropped; the thread then waits for the next
                                // signal.
                                if (ex is OutOfMemoryException)
                                {
                                    if (restartAction != null)
                                    {
                                        restartAction();
                                        break;
                                    }
                                }
                            }
                            try
                            {
                                // A package left without a device gets no reply and raises no
                                // events.
                                if (package.currentDevice == null)
                                {
                                    Logger.Error("无法获取到当前控制器");
                                    continue;
                                }
                                //判断是否为注册包
                                if (package is RegisterPackage)
                                {
                                    var tmp = package as RegisterPackage;
                                    if (!tmp.registerOk)
                                    {
                                        continue;
                                    }
                                    // A new device is cached under the packet's identity; TryAdd
                                    // leaves any entry already under that key in place. The region
                                    // tree refresh then runs synchronously through handleRequest
                                    // and the device's IP is recorded; a null sender endpoint
                                    // throws there and is caught below, after the cache entry was
                                    // added.
                                    if (tmp.bNewDevice)
                                    {
                                        deviceList.TryAdd(id, package.currentDevice);

                                        //发送区域树请求，告诉服务端区域树需要更新

                                        package.handleRequestAction(new RefreshRegionTreeRequestFactory());

                                        package.currentDevice.currentIP = model.remoteIpEndPoint.Address.ToString();
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                Logger.Exception("RegisterPackage", ex);
                            }
                            try
                            {
                                //包是通过设备发送还是无设备发送？
                                if (package.sendBackLength > 0)
                                {
                                    if (package.currentDevice is FourGAccessDevice)
                                    {
                                        (package.currentDevice as FourGAccessDevice).sendSocket(buff, package.sendBackLength);
                                    }
                                    else
                                    {
                                        Logger.Debug(string.Format("{1}发送：{0}", BitConverter.ToString(buff, 0, package.sendBackLength), model.remoteIpEndPoint.ToString()));
                                        udpServer.Send(buff, package.sendBackLength, model.remoteIpEndPoint);
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                Logger.Exception("sendBackLength", ex);
                            }
                            try
                            {
                                // The package's event and database command lists are handed to
                                // pool threads as they are, so their order against later packets
                                // is not fixed.
                                if (package.reportEventList.Count > 0)
                                {
                                    ThreadPool.QueueUserWorkItem(addEvent, package.reportEventList);
                                }
                                if (package.dataBaseCommandList.Count > 0)//数据变更类型sql语句
                                {
                                    ThreadPool.QueueUserWorkItem(DataBaseRequestHandleCenter.Instance.localInsertDataBase, package.dataBaseCommandList);
                                }
                            }
                            catch (Exception ex)
                            {
                                Logger.Exception("reportEventList", ex);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    Logger.Exception("处理包失败", ex);
                }
            }
        }

        /// <summary>
        /// 接收UDP包
        /// </summary>
        private void handleUdpService()
        {
            //设备缓存
            getAllDeviceList();

            // The cache is loaded before the timer starts and before the first datagram is read,
            // so offline checks and packet lookups start from the database state. The first
            // offline check runs immediately.
            timer = new Timer(checkOffLine, null, 0, 10000);

            IPEndPoint remoteIpEndPoint = new IPEndPoint(IPAddress.Any, 0);

            while (true)
            {
                if (!ApplicationInfo.RunApplication)
                {
                    Thread.Sleep(1000);
                    continue;
                }
                try
                {
                    // Receive blocks until a datagram arrives and fills remoteIpEndPoint with its
                    // sender.
                    var buff = udpServer.Receive(ref remoteIpEndPoint);

                    DataModel model = new DataModel();
                    model.buffer = buff;
                    model.remoteIpEndPoint = remoteIpEndPoint;

                    // A zero-length datagram throws at buffer[0] here and is logged instead of
                    // queued.
                    Logger.Debug(string.Format("DM接收设备：{0} 包头：{1} 数据长度：{2}", model.remoteIpEndPoint.ToString(), model.buffer[0].ToString("X"), model.buffer.Length));

                    dataQueue.Enqueue(model);
                    // Setting the event after the enqueue means the item is already in the queue
                    // when doHandlePackage wakes.
                    _signalQueue.Set();
                }
                catch (Exception ex)
                {
                    // While RunApplication is false, as during shutdown, receive errors are not
                    // logged.
                    if (ApplicationInfo.RunApplication)
                    {
                        Logger.Exception("handleUdpService", ex);
                    }
                }
            }
        }

        public void refreshOffLine()
        {
            // Calls keepLink on each device that has registered.
            foreach (var dev in deviceList.Values)
            {
                if (dev.bRegistered)
                {
                    dev.keepLink();
                }
            }
        }

        private void checkOffLine(object obj)
        {
            // Runs on the timer. For each device that allows offline events and whose checkOffLine
            // reports true, the offline event list is generated; when it is not empty the device
            // status is written with generalOnlineOfflineCmd(0), the first event is inserted and
            // the list is queued to addEvent. A failure on any device ends the rest of that pass
            // and is logged.
            try
            {
                if (ApplicationInfo.RunApplication)
                {
                    foreach (var dev in deviceList.Values)
                    {
                        if (dev.CanGeneralOfflineEvent && dev.checkOffLine)
                        {
                            var lis = ReportInfoFactory.Instance.generateOnOffLineEvent(dev, false);

                            // Only lis[0] is written to the database; the whole list is queued to
                            // addEvent once.
                            if (lis.Count > 0)
                            {
                                //修改数据库设备状态
                                List<string> tmp = new List<string>();
                                tmp.Add(lis[0].localEventToCmdString(-1));

                                DataBaseRequestHandleCenter.Instance.localRequestOk(dev.generalOnlineOfflineCmd((byte)0));
                                DataBaseRequestHandleCenter.Instance.localInsertDataBase(tmp);

                                //添加上/下线事件
                                ThreadPool.QueueUserWorkItem(addEvent, lis);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Exception("检测下线异常", ex);
            }
        }
        #endregion
    }
}
