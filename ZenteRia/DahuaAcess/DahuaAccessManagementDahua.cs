/*
 * Bridges this program's access-control events to external platforms that connect over TCP and
 * exchange XML messages. Published events are queued by receiveEvent, and a background thread
 * started in init drains them into handleEvent. handleEvent sorts each event by its type range,
 * maps its door number, sends the converted event to every connected client and updates a
 * per-device, per-door status table. Each client connection runs GetAnswer, which reads requests
 * and lets handleDahuaMsg answer them, for example door-state queries served from the same table.
 * Nothing is subscribed or opened unless init runs with uploadDahuaAccess enabled.
 */
using System;
using System.Threading;
using SysaniaCommon;
using System.Collections.Generic;
using SysaniaCommon.Network;
using System.Net;
using System.Net.Sockets;
using System.IO;
using System.Text;
using System.Xml;
using ZenteRia.Model;
using NormeTec;
using SysaniaCommon.Events;
using ZenteRia.Events;
using MidaNo;
using ZenteRia.Config;
using ZenteRia.NewAccess;
using ZenteRia.NewAccess.Constant;
using PackageType = ZenteRia.NewAccess.Constant.PackageType;
using ZenteRia.Model.Event;


namespace ZenteRia.DahuaAcess
{
    /// <summary>
    /// Process-wide singleton. The status field, keyed first by device id string and then by door
    /// key ("1" to "6" and "11"), is written by the event thread and read when answering DOORSTATE
    /// requests.
    /// </summary>
    public class DahuaAccessManagementDahua
    {
        /// <summary>
        /// The single consumer thread; init creates it only once, however often init is called.
        /// </summary>
        private Thread handleThread;
        /// <summary>
        /// Builds every outgoing XML message: events, status, keep-alive and request replies.
        /// </summary>
        XMLManagementDahua xmlManage = XMLManagementDahua.Instance;
        /// <summary>
        /// Listener whose accepted clients receive broadcasts in sendAllMsg and are served by
        /// GetAnswer.
        /// </summary>
        private TcpListenerPlus Server;
        /// <summary>
        /// Rolling sequence number for messages this side starts; only getReq changes it.
        /// </summary>
        private int req;
        /// <summary>
        /// Events waiting for the handler thread; it is guarded by _lockQueue and paired with
        /// _signalQueue.
        /// </summary>
        Queue<ReportEventInfo> _logQueue = new Queue<ReportEventInfo>();
        /// <summary>
        /// Auto-reset, so several Set calls made before the consumer wakes count as one wake-up;
        /// the drain loop in doHandleEvents still takes every queued item.
        /// </summary>
        AutoResetEvent _signalQueue = new AutoResetEvent(false);
        private readonly object _lockQueue = new object();

        /// <summary>
        /// 大华门禁状态及设备状态
        /// </summary>
        Dictionary<string, Dictionary<string, DaHuaStatus>> status = new Dictionary<string, Dictionary<string, DaHuaStatus>>();
        /// <summary>
        /// Only instance; the private constructor below stops any other from being made.
        /// </summary>
        public static readonly DahuaAccessManagementDahua Instance = new DahuaAccessManagementDahua();

        private DahuaAccessManagementDahua()
        {
        }

        /// <summary>
        /// Returns true when the feature is off; otherwise returns whether the listener could be
        /// created.
        /// </summary>
        public bool init()
        {
            if (AppConfig.Instance.uploadDahuaAccess)
            {
                // Runs before the thread exists, but queued events only wait for the signal, so
                // none are lost when they arrive early.
                EventAggregator.Instance.GetEvent<PublishEvents>().Subscribe(receiveEvent);
                if (handleThread == null)
                {
                    handleThread = new Thread(doHandleEvents);
                    handleThread.IsBackground = true;
                    handleThread.Start();
                }
                // Listener creation runs after the consumer thread starts, so incoming requests
                // can already be answered from the status table.
                return loadClientServices();
            }
            else
                return true;
        }

        /// <summary>
        /// Publisher-side callback. It accepts either a List&lt;ReportEventInfo&gt; or a single
        /// ReportEventInfo. Any other payload enqueues nothing but still wakes the consumer, which
        /// then finds the queue empty.
        /// </summary>
        private void receiveEvent(object currentList)
        {
            lock (_lockQueue)
            {
                if (currentList is List<ReportEventInfo>)
                {
                    foreach (ReportEventInfo e in currentList as List<ReportEventInfo>)
                    {
                        _logQueue.Enqueue(e);
                    }
                }
                else if (currentList is ReportEventInfo)
                {
                    _logQueue.Enqueue(currentList as ReportEventInfo);
                }
                // Signalled inside the lock, after the items are queued, so the consumer cannot
                // wake and find the queue empty for this batch.
                _signalQueue.Set();
            }
        }

        /// <summary>
        /// Consumer loop. It waits for the signal, moves everything queued into a local list while
        /// holding the lock, then handles the batch with the lock released. Publishers are
        /// therefore never blocked by database lookups or network writes.
        /// </summary>
        private void doHandleEvents()
        {
            List<ReportEventInfo> reportEventBasList = new List<ReportEventInfo>();

            while (true)
            {
                _signalQueue.WaitOne();

                lock (_lockQueue)
                {
                    while (_logQueue.Count > 0)
                    {
                        reportEventBasList.Add(_logQueue.Dequeue());
                    }
                }
                foreach (ReportEventInfo reportEventBasInfo in reportEventBasList)
                {
                    //处理需要上报的内容
                    handleEvent(reportEventBasInfo);
                }
                // The list is reused across batches, so it must be emptied before the next wait,
                // or events would be handled again.
                reportEventBasList.Clear();
            }
        }

        /// <summary>
        /// Binds to all local interfaces on the configured port and registers GetAnswer as the
        /// per-client handler. Any exception during creation is swallowed and reported only as a
        /// false result.
        /// </summary>
        public bool loadClientServices()
        {
            bool result = true;
            try
            {
                //创建IPAddress实例
                IPAddress local = IPAddress.Any;
                //创建tcpListenerPlus实例
                Server = new TcpListenerPlus(local, AppConfig.Instance.dahuaPort);
                Server.OnThreadTaskRequest += new TcpListenerPlus.ThreadTaskRequest(GetAnswer);
            }
            catch
            {
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Per-connection request loop. The sender is the accepted TcpClient. It reads one message
        /// at a time and passes non-blank, trimmed text to handleDahuaMsg.
        /// </summary>
        private void GetAnswer(object sender, EventArgs e)
        {
            TcpClient client = (TcpClient)sender;
            using (DahuaNetWorkStream networkstream = new DahuaNetWorkStream(client.GetStream()))
            {
                while (true)
                {
                    string data;
                    try
                    {
                        networkstream.Read(out data);
                        if (!string.IsNullOrWhiteSpace(data))
                        {
                            Logger.Debug(data);
                            handleDahuaMsg(data.Trim(), client);
                        }
                    }
                    catch (Exception ex)
                    {
                        // Other failures, such as malformed XML or a missing attribute in
                        // handleDahuaMsg, are only logged, and the loop goes on reading.
                        Logger.Exception(ex);
                        // Socket and IO failures are rethrown. This ends the loop for this client,
                        // and the using block disposes the stream wrapper.
                        if (ex is SocketException || ex is IOException)
                        {
                            throw ex;
                        }
                    }
                }
            }
        }


        private void UserOffline(TcpClient tcpClient)
        {
        }

        /**
         * 由于evtType中有些事件，在大华中用不到，在大华中会变为一个事件，根据doorNum参数转换成大华中对应的事件
         */
        private void handleEvent(ReportEventInfo evt)
        {
            // Old-style access events (evtType 4096 to 4607) take the door from getDoorNum.
            // New-access events (41216 to 45567) take it from Owner. Any other event only toggles
            // device online or offline on EventType 240 or 241, and is always logged as filtered.
            if (evt.evtType >= 4096 && evt.evtType <= 4607)
            {
                if (evt != null && evt.device != null && !string.IsNullOrWhiteSpace(evt.device.currentIP))
                {
                    string doorNum = getDoorNum(evt);
                    // Keeps the unmapped door key, because the status table is keyed by raw keys
                    // such as "5" or "11", while the reported event carries the configured, mapped
                    // number.
                    string doorNumTemp = doorNum;
                    doorNum = mappingDoorNum(doorNum);
                    // Runs even when getDoorNum returned "", so the event is still sent with an
                    // empty door part.
                    reportEvent(evt, doorNum);
                    //上报门对应的状态
                    if (evt.havStatus())
                    {
                        updateStatus(evt.evt, evt.device.deviceIDString, doorNumTemp);
                    }
                }
            }
            else
            {
                //新门禁
                if (evt.evtType >= 41216 && evt.evtType <= 45567)
                {
                    // Owner is used as is when it is 0 or negative, and goes through the
                    // configured door mapping otherwise.
                    string doorNum = evt.evt.Owner.ToString();
                    if (evt.evt.Owner > 0)
                    {
                        doorNum = mappingDoorNum(evt.evt.Owner.ToString());
                    }
                    // Alarm packages only refresh status; they are never sent as events.
                    if (evt.packgageType != PackageType.ALARM_PKG)
                    {
                        reportEventForNewAccess(evt, doorNum);
                    }
                    // Runs for every new-access event; updateNewAccessDevStatus itself decides
                    // whether anything changed.
                    updateNewAccessDevStatus(evt, evt.device.deviceIDString, doorNum);
                }
                else
                {
                    if (evt.evt.EventType == 240)
                    {
                        devOnLineStatus(evt, evt.device.deviceIDString);
                    }
                    else if (evt.evt.EventType == 241)
                    {
                        devOffLineStatus(evt, evt.device.deviceIDString);
                    }
                    Logger.Debug($"过滤的推送事件 设备：{evt.device.deviceName} 业务处理后的evtType：{evt.evtType:x} " +
                                    $"设备上报的事件：{evt.evt.EventType:x}");
                }
            }
        }

        /**
        * 设置设备及所有门在线状态
        */
        private void devOnLineStatus(ReportEventInfo evt, string devId)
        {
            // Marks every known door of the device with 1, the value the online path uses. Nothing
            // is pushed to clients here, so the change shows on the next DOORSTATE reply or the
            // next push for that door.
            Dictionary<string, DaHuaStatus> doorAndStatus = null;
            if (status.ContainsKey(devId))
            {
                doorAndStatus = status[devId];
                foreach (DaHuaStatus item in doorAndStatus.Values)
                {
                    item.resetState(1, 0, 0, 0);
                }
            }
            else
            {
                doorAndStatus = new Dictionary<string, DaHuaStatus>();
                // A first-seen device gets the same seven door keys as everywhere else. Each key
                // is stored with the device IP and an "id_door" identifier.
                doorAndStatus.Add("1", new DaHuaStatus(1, evt.device.ip, evt.device.deviceIDString + "_1", 0, 0, 0));    // 默认关闭
                doorAndStatus.Add("2", new DaHuaStatus(1, evt.device.ip, evt.device.deviceIDString + "_2", 0, 0, 0));    // 默认关闭
                doorAndStatus.Add("3", new DaHuaStatus(1, evt.device.ip, evt.device.deviceIDString + "_3", 0, 0, 0));    // 默认关闭
                doorAndStatus.Add("4", new DaHuaStatus(1, evt.device.ip, evt.device.deviceIDString + "_4", 0, 0, 0));    // 默认关闭
                doorAndStatus.Add("5", new DaHuaStatus(1, evt.device.ip, evt.device.deviceIDString + "_5", 0, 0, 0));    // 默认关闭
                doorAndStatus.Add("6", new DaHuaStatus(1, evt.device.ip, evt.device.deviceIDString + "_6", 0, 0, 0));    // 默认关闭
                doorAndStatus.Add("11", new DaHuaStatus(1, evt.device.ip, evt.device.deviceIDString + "_11", 0, 0, 0));  // 默认关闭
                status.Add(devId, doorAndStatus);
                return;
            }
        }

        /**
         * 设置设备及所有门离线状态
         */
        private void devOffLineStatus(ReportEventInfo evt, string devId)
        {
            // Mirror of devOnLineStatus, using state 2 for every door, on an existing device or on
            // a newly created one. Again nothing is sent to clients.
            Dictionary<string, DaHuaStatus> doorAndStatus = null;
            if (status.ContainsKey(devId))
            {
                doorAndStatus = status[devId];
                foreach (DaHuaStatus item in doorAndStatus.Values)
                {
                    item.resetState(2, 0, 0, 0);
                }
            }
            else
            {
                doorAndStatus = new Dictionary<string, DaHuaStatus>();
                doorAndStatus.Add("1", new DaHuaStatus(2, evt.device.ip, evt.device.deviceIDString + "_1", 0, 0, 0));        // 默认关闭
                doorAndStatus.Add("2", new DaHuaStatus(2, evt.device.ip, evt.device.deviceIDString + "_2", 0, 0, 0));        // 默认关闭
                doorAndStatus.Add("3", new DaHuaStatus(2, evt.device.ip, evt.device.deviceIDString + "_3", 0, 0, 0));        // 默认关闭
                doorAndStatus.Add("4", new DaHuaStatus(2, evt.device.ip, evt.device.deviceIDString + "_4", 0, 0, 0));        // 默认关闭
                doorAndStatus.Add("5", new DaHuaStatus(2, evt.device.ip, evt.device.deviceIDString + "_5", 0, 0, 0));        // 默认关闭
                doorAndStatus.Add("6", new DaHuaStatus(2, evt.device.ip, evt.device.deviceIDString + "_6", 0, 0, 0));        // 默认关闭
                doorAndStatus.Add("11", new DaHuaStatus(2, evt.device.ip, evt.device.deviceIDString + "_11", 0, 0, 0));      // 默认关闭
                status.Add(devId, doorAndStatus);
                return;
            }
        }

        /// <summary>
        /// Turns a device door key into the door number configured for the platform. Keys "1" to
        /// "4" use AccessDevA to AccessDevD when those are positive. "5" uses AccessDevS unless it
        /// equals 5. "6" and "11" both use AccessDevS6 unless it equals 6. Example: "2" with
        /// AccessDevB = 7 gives "7"; with AccessDevB = 0 it stays "2".
        /// </summary>
        public string mappingDoorNum(string doorNum)
        {
            // Null or blank input, and any key outside the seven cases, comes back unchanged.
            if (!string.IsNullOrWhiteSpace(doorNum))
            {
                switch (doorNum)
                {
                    case "1":
                        {
                            doorNum = AppConfig.Instance.AccessDevA > 0 ? AppConfig.Instance.AccessDevA.ToString() : doorNum;
                            break;
                        }
                    case "2":
                        {
                            doorNum = AppConfig.Instance.AccessDevB > 0 ? AppConfig.Instance.AccessDevB.ToString() : doorNum;
                            break;
                        }
                    case "3":
                        {
                            doorNum = AppConfig.Instance.AccessDevC > 0 ? AppConfig.Instance.AccessDevC.ToString() : doorNum;
                            break;
                        }
                    case "4":
                        {
                            doorNum = AppConfig.Instance.AccessDevD > 0 ? AppConfig.Instance.AccessDevD.ToString() : doorNum;
                            break;
                        }
                    case "5":
                        {
                            doorNum = AppConfig.Instance.AccessDevS != 5 ? AppConfig.Instance.AccessDevS.ToString() : doorNum;
                            break;
                        }
                    case "6":
                        {
                            doorNum = AppConfig.Instance.AccessDevS6 != 6 ? AppConfig.Instance.AccessDevS6.ToString() : doorNum;
                            break;
                        }
                    case "11":
                        {
                            doorNum = AppConfig.Instance.AccessDevS6 != 6 ? AppConfig.Instance.AccessDevS6.ToString() : doorNum;
                            break;
                        }
                    default:
                        break;
                }
            }
            return doorNum;
        }

        /**
        * 获取是哪个门上报的
        */
        private string getDoorNum(ReportEventInfo evt)
        {
            // Finds the device door key for an old-style event. It returns "" when no rule
            // matches, and the caller still reports the event.
            int evtType = evt.evtType;
            int owner = evt.evt.Owner;
            // Owner 1 to 14 selects a door by event range. The ranges are tested in order, so 4352
            // to 4607 gives "11" before the wider 4288 range is reached.
            if (evt.evt.Owner > 0 && evt.evt.Owner < 15)
            {
                if (evtType >= 4352 && evtType <= 4607)
                {
                    return "11";
                }
                else if (evtType < 4128)
                {
                    // For event types below 4128, only owners 1 to 4 return their own number;
                    // owners 5 to 14 fall through to "".
                    if (owner >= 1 && owner <= 4)
                    {
                        return evt.evt.Owner.ToString();
                    }
                }
                else if (evtType >= 4288 && evtType < 32768)
                {
                    // Example: evtType 4300 with Owner 2 gives "5".
                    return "5";
                }
                else if (evt.evtType >= 41216 && evt.evtType <= 45567)
                {
                    NewAccessDevice newDev = evt.device as NewAccessDevice;
                    if (newDev != null)
                    {
                        if (owner > 0 && owner < 11)
                        {
                            return newDev.toDeviceDoorNum((byte)owner).ToString();
                        }
                    }
                }
                else
                {
                    // Types 4128 to 4287 ask the device object for the channel of door Owner. The
                    // FourG variant indexes FourGDoors without the 1-to-10 bound that the plain
                    // device path checks.
                    AccessDevice dev = evt.device as AccessDevice;
                    if (dev != null)
                    {
                        if (dev is FourGAccessDevice)
                        {
                            return (dev as FourGAccessDevice).toDeviceTunnel((dev as FourGAccessDevice).FourGDoors[owner - 1]).ToString();
                        }
                        if (owner > 0 && owner < 11)
                        {
                            return dev.toDeviceTunnel(dev.Doors[owner - 1]).ToString();
                        }
                    }
                }
            }
            else
            {
                // Without a usable Owner, only a fixed set of event types is placed. Example:
                // evtType 4305 with Owner 0 gives "6", and 4290 gives "5".
                switch (evtType)
                {
                    case 4305:
                    case 4312:
                    case 4313:
                    case 4314:
                    case 4315:
                        {
                            return "6";
                        }
                    case 4288:
                    case 4289:
                    case 4290:
                    case 4291:
                    case 4292:
                    case 4293:
                    case 4294:
                    case 4295:
                    case 4296:
                    case 4297:
                    case 4298:
                    case 4299:
                        {
                            return "5";
                        }
                    default: break;
                }
            }

            return "";
        }

        private void reportEvent(ReportEventInfo evt, string doorNum)
        {
            // Converts an old-style event into a platform event and sends it to every connected
            // client.
            DahuaEvent dahuaEvent = new DahuaEvent();
            int evtType = 0;
            long cardNo = evt.evt.CardNum;
            // Above the FingerID threshold, the mask keeps bit 39 and the low 32 bits and clears
            // bits 32 to 38. Example: 0x0100000005 becomes 5.
            if (cardNo > SysaniaServerInfo.FingerID)
            {
                cardNo = (cardNo & 0x80FFFFFFFF);
            }
            // Each source type maps to one platform EventID, and several source types can share
            // one ID. Any type not listed leaves 0, and nothing is sent.
            switch (evt.evtType)
            {
                case 4336:
                    evtType = 1;
                    break;
                case 4337:
                    evtType = 2;
                    break;
                case 4224:
                case 4232:
                    evtType = 3;
                    break;
                case 4211:
                case 4228:
                    evtType = 5;
                    break;
                case 4230:
                    evtType = 7;
                    break;
                case 4231:
                    evtType = 8;
                    break;
                case 4227:
                    evtType = 9;
                    break;
                case 4242:
                    evtType = 10;
                    break;
                case 4100:
                case 4101:
                case 4102:
                case 4103:
                    evtType = 15;
                    break;
                case 4144:
                case 4145:
                case 4146:
                case 4147:
                case 4257:
                case 4305:
                    evtType = 16;
                    break;
                case 4124:
                case 4320:
                case 4380:
                    evtType = 18;
                    break;
                case 4115:
                case 4289:
                case 4312:
                case 4314:
                case 4371:
                    evtType = 19;
                    break;
                case 4116:
                case 4288:
                case 4313:
                case 4315:
                case 4372:
                    evtType = 20;
                    break;
                case 4112:
                case 4119:
                case 4299:
                case 4368:
                    evtType = 21;
                    break;
                case 4120:
                    evtType = 22;
                    break;
                case 4243:
                    evtType = 23;
                    break;
                case 4244:
                    evtType = 36;
                    break;
                case 4322:
                case 4324:
                case 4578:
                case 4580:
                    evtType = 42;
                    break;
                default:
                    break;
            }
            if (evtType != 0)
            {
                dahuaEvent.DoorIP = evt.device.ip;
                dahuaEvent.DoorNo = DahuaUtil.setDahuaDoorNo(evt.device.deviceIDString, doorNum);
                dahuaEvent.EventID = evtType;
                dahuaEvent.EventName = evt.sysaniaEvent.eventName;
                try
                {
                    // The event time is converted through its hex text, and the result is
                    // formatted as "yyyy-MM-dd HH:mm:ss".
                    dahuaEvent.EventTime = CommonHandler.longToDateTime(evt.evt.EventTime.ToString("X")).ToString("yyyy-MM-dd HH:mm:ss");
                }
                catch (Exception)
                {
                    Logger.Debug("DahuaAccessManagementDahua.reportEvent 501 long 错误时间解析：" + evt.evt.EventTime.ToString("X") + "  EventID：" + evtType + "  EventName：" + evt.sysaniaEvent.eventName + "  DoorIP：" + dahuaEvent.DoorIP + "  DoorNo：" + dahuaEvent.DoorNo);
                    // If that conversion throws, local current time is used, so the event is still
                    // sent.
                    dahuaEvent.EventTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                }

                dahuaEvent.CardNo = cardNo.ToString();
                // Card 0 skips the lookup. Otherwise the first matching employee row supplies the
                // name, department and number; with no row, those fields stay unset.
                if (cardNo > 0)
                {
                    String sql = string.Format("select * from employee join ids on employee.wi=ids.wi where ids.id={0} ", cardNo);
                    var result = DataBaseRequestHandleCenter.Instance.localRequestDataTable(sql, null);
                    if (result != null && result.Rows.Count > 0)
                    {
                        dahuaEvent.EmpName = result.Rows[0]["NM"].ToString();
                        dahuaEvent.DeptName = result.Rows[0]["DPT"] != null ? result.Rows[0]["DPT"].ToString() : "";
                        dahuaEvent.EmpNo = result.Rows[0]["NUM"] != null ? result.Rows[0]["NUM"].ToString() : "";
                    }
                }
                // Each broadcast takes a fresh sequence number.
                string rsp = xmlManage.getEventXml(getReq().ToString(), dahuaEvent);
                sendAllMsg(rsp);
            }
        }


        /// <summary>
        /// Blank messages, such as an empty XML result or an unknown status door, are dropped
        /// before any client is touched.
        /// </summary>
        private void sendAllMsg(string rsp)
        {
            if (string.IsNullOrWhiteSpace(rsp))
                return;
            foreach (TcpClient tcpClient in Server.getClients())
            {
                if (tcpClient.Connected)
                {
                    // A platform that has gone away fails its write; the others still get the event.
                    try
                    {
                        using (DahuaNetWorkStream networkStream = new DahuaNetWorkStream(tcpClient.GetStream()))
                        {
                            networkStream.WriteMsg(rsp, Encoding.UTF8.CodePage);
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.Exception(ex);
                    }
                }
            }
        }

        /// <summary>
        /// 上报新门禁事件，需要根据新的事件码值进行映射
        /// </summary>
        /// <param name="evt"></param>
        /// <param name="doorNum"></param>
        private void reportEventForNewAccess(ReportEventInfo evt, string doorNum)
        {
            // Same flow as reportEvent, but it uses the new-access code tables, and employee
            // details come from the event rather than a database query.
            DahuaEvent dahuaEvent = new DahuaEvent();
            int evtType = 0;
            long cardNo = evt.evt.CardNum;
            if (cardNo > SysaniaServerInfo.FingerID)
            {
                cardNo = (cardNo & 0x80FFFFFFFF);
            }
            // Codes from 45312 up use one table, and 41216 to 45311 use another. A code missing
            // from both leaves evtType at 0, and the event is only logged as not sent.
            if (evt.evtType >= 45312)
            {
                switch (evt.evtType)
                {
                    case 45314:
                        evtType = 1;
                        break;
                    case 45322:
                        evtType = 18;
                        break;
                    case 45313:
                    case 45345:
                        evtType = 19;
                        break;
                    case 45315:
                    case 45347:
                        evtType = 20;
                        break;
                    case 45317:
                        evtType = 21;
                        break;
                    case 45321:
                    case 45353:
                        evtType = 22;
                        break;
                    case 45605:
                        evtType = 23;
                        break;
                    case 45323:
                        evtType = 26;
                        break;
                    case 45324:
                        evtType = 27;
                        break;
                    case 45318:
                        evtType = 35;
                        break;
                    case 45320:
                    case 45331:
                    case 45332:
                    case 45346:
                        evtType = 42;
                        break;
                    default:
                        break;
                }
            }
            else if (evt.evtType >= 41216)
            {
                switch (evt.evtType)
                {
                    case 41218:
                    case 41220:
                        evtType = 3;
                        break;
                    case 41221:
                    case 41222:
                        evtType = 5;
                        break;
                    case 41217:
                        evtType = 6;
                        break;
                    case 41344:
                        evtType = 10;
                        break;
                    case 41219:
                        evtType = 43;
                        break;
                    default:
                        break;
                }
            }
            if (evtType != 0)
            {
                dahuaEvent.DoorIP = evt.device.ip;
                dahuaEvent.DoorNo = DahuaUtil.setDahuaDoorNo(evt.device.deviceIDString, doorNum);
                dahuaEvent.EventID = evtType;
                dahuaEvent.EventName = evt.sysaniaEvent.eventName;
                try
                {
                    dahuaEvent.EventTime = CommonHandler.longToDateTime(evt.evt.EventTime.ToString("X")).ToString("yyyy-MM-dd HH:mm:ss");
                }
                catch (Exception)
                {
                    Logger.Debug("DahuaAccessManagementDahua.reportEventForNewAccess 690 long 错误时间解析：" + evt.evt.EventTime.ToString("X") + "  EventID：" + evtType + "  EventName：" + evt.sysaniaEvent.eventName + "  DoorIP：" + dahuaEvent.DoorIP + "  DoorNo：" + dahuaEvent.DoorNo);
                    dahuaEvent.EventTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                }

                dahuaEvent.CardNo = cardNo.ToString();
                // A missing employee leaves name, department and number unset; the card number is
                // still sent.
                if (evt.employee != null)
                {
                    dahuaEvent.EmpName = evt.employee.name;
                    dahuaEvent.DeptName = evt.employee.deptName;
                    dahuaEvent.EmpNo = evt.employee.employeeID.ToString();
                }
                string rsp = xmlManage.getEventXml(getReq().ToString(), dahuaEvent);
                sendAllMsg(rsp);
            }
            else
            {
                Logger.Debug(string.Format("新门禁 未推送：{0:x} 事件到第三方平台！", evt.evtType));
            }
        }


        /**
         * 处理大华接收的消息，返回需要发送的信息
         */
        private void handleDahuaMsg(string msg, TcpClient client)
        {
            // Parses one request, replies to the same client and echoes its SEQNO. A root that is
            // not MESSAGE, or a NAME outside the handled set, produces no reply.
            XmlDocument doc = new XmlDocument();
            // With no resolver, external entities and DTDs in incoming XML are not fetched.
            doc.XmlResolver = null;
            doc.LoadXml(msg);
            XmlNode root = doc.SelectSingleNode("MESSAGE");
            if (root != null)
            {
                // A missing NAME or SEQNO attribute, or a missing child element below, throws
                // here. GetAnswer then logs the error and keeps the connection.
                string name = root.Attributes["NAME"].Value.ToString();
                string req = root.Attributes["SEQNO"].Value.ToString();
                string rsp = string.Empty;

                switch (name)
                {
                    case "ACTIVE": rsp = xmlManage.getKeepLinkXml(req); break;
                    // DOORSTATE is answered from the in-memory status table; the other requests go
                    // to the XML builder.
                    case "DOORSTATE": rsp = getStatus(req, root.SelectSingleNode("DoorNo").InnerText); break;
                    case "OPENDOOR": rsp = xmlManage.getOpenDoorXml(req, root.SelectSingleNode("DoorNo").InnerText); break;
                    case "DOORCMD": rsp = xmlManage.getRemoteCmdXml(req, root.SelectSingleNode("DoorNo").InnerText, root.SelectSingleNode("CmdNo").InnerText); break;
                    case "GETEMPDATA": rsp = xmlManage.getEmplooyeeXml(req, root.SelectSingleNode("EmpNo").InnerText); break;
                    case "GETEMPPHOTO": rsp = xmlManage.getPhotoXml(req, root.SelectSingleNode("EmpNo").InnerText); break;
                    case "AUTH": rsp = xmlManage.getAuthXml(req, root.SelectSingleNode("PWD").InnerText); break;
                }
                if (!string.IsNullOrWhiteSpace(rsp))
                {
                    using (DahuaNetWorkStream networkStream = new DahuaNetWorkStream(client.GetStream()))
                    {
                        Logger.Debug(rsp);
                        networkStream.WriteMsg(rsp, Encoding.UTF8.CodePage);
                    }
                }
            }
        }

        /// <summary>
        /// Counts 1, 2, … 65535 and then wraps to 1. Example: after 65535, the next call makes req
        /// 65536, which resets it to 1. It starts at 0, so the first value is 1.
        /// </summary>
        public int getReq()
        {
            req++;
            if (req > 65535)
            {
                req = 1;
            }
            return req;
        }


        /// <summary>
        /// Applies an old-style event to the status table and pushes a status message for each door
        /// whose state changed. The doorNum passed in is the unmapped key from getDoorNum.
        /// </summary>
        private void updateStatus(DEVICE_EVENT evt, string devId, string doorNum)
        {
            Dictionary<string, DaHuaStatus> doorAndStatus = null;
            if (status.ContainsKey(devId))
            {
                doorAndStatus = status[devId];
            }
            else
            {
                // Entries created here carry no IP or identifier, unlike those made by
                // devOnLineStatus and devOffLineStatus.
                doorAndStatus = new Dictionary<string, DaHuaStatus>();
                doorAndStatus.Add("1", new DaHuaStatus(1, 0, 0, 0));    // 默认关闭
                doorAndStatus.Add("2", new DaHuaStatus(1, 0, 0, 0));    // 默认关闭
                doorAndStatus.Add("3", new DaHuaStatus(1, 0, 0, 0));    // 默认关闭
                doorAndStatus.Add("4", new DaHuaStatus(1, 0, 0, 0));    // 默认关闭
                doorAndStatus.Add("5", new DaHuaStatus(1, 0, 0, 0));    // 默认关闭
                doorAndStatus.Add("6", new DaHuaStatus(1, 0, 0, 0));    // 默认关闭
                doorAndStatus.Add("11", new DaHuaStatus(1, 0, 0, 0));   // 默认关闭
                status.Add(devId, doorAndStatus);
            }
            List<string> doorAndStatusChanged = new List<string>();
            // EventType 241 or 4337 sets every door to 2 and pushes all of them, even if they were
            // already 2.
            if (evt.EventType == 241 || evt.EventType == 4337)              //上报设备所有门离线
            {
                if (doorAndStatus != null)
                {
                    foreach (KeyValuePair<string, DaHuaStatus> kvp in doorAndStatus)
                    {
                        kvp.Value.resetState(2, 0, 0, 0);
                        doorAndStatusChanged.Add(kvp.Key);
                    }
                    if (doorAndStatusChanged.Count > 0)
                    {
                        foreach (string st in doorAndStatusChanged)
                        {
                            sendAllMsg(getStatus(getReq().ToString(), DahuaUtil.setDahuaDoorNo(devId, st)));
                        }
                    }
                    return;
                }
            }
            else if (evt.EventType == 240 || evt.EventType == 4336)     //上报设备所有门在线
            {
                if (doorAndStatus != null)
                {
                    foreach (KeyValuePair<string, DaHuaStatus> kvp in doorAndStatus)
                    {
                        kvp.Value.resetState(1, 0, 0, 0);
                        doorAndStatusChanged.Add(kvp.Key);
                    }
                    if (doorAndStatusChanged.Count > 0)
                    {
                        foreach (string st in doorAndStatusChanged)
                        {
                            sendAllMsg(getStatus(getReq().ToString(), DahuaUtil.setDahuaDoorNo(devId, st)));
                        }
                    }
                    return;
                }
            }



            int newState = 0;
            int newState1 = 0;
            // Lock bytes of -1 mean no data for that door. When a byte is present, bit 0x01 set
            // gives DoorState 0, otherwise 1, and bit 0x80 clear gives LinkState 2, otherwise 1.
            // Example: LockA = 0x81 gives DoorState 0 and LinkState 1. Door "11" reads LockA.
            if ("11".Equals(doorNum) && evt.LockA != -1)
            {
                newState = ((evt.LockA & 0x01) > 0) ? 0 : 1;
                newState1 = (evt.LockA & 0x80) == 0 ? 2 : 1;    // 在线状态
                if (newState != doorAndStatus["11"].DoorState || doorAndStatus["11"].LinkState != newState1)
                {
                    doorAndStatus["11"].DoorState = newState;
                    doorAndStatus["11"].LinkState = newState1;
                    doorAndStatusChanged.Add("11");
                }
            }
            else if ("6".Equals(doorNum))
            {
                // Door "6" reads bit 0x02 of DInput. Its link is always 1, and it is pushed every
                // time, changed or not.
                newState = (evt.DInput & 0x02) > 0 ? 0 : 1;
                doorAndStatus["6"].DoorState = newState;
                doorAndStatus["6"].LinkState = 1;
                doorAndStatusChanged.Add("6");
            }
            else
            {
                // Any other key, including "" and "1" to "5", refreshes doors 1 to 5 together from
                // LockA, LockB, LockC, LockD and LockS.
                if (evt.LockA != -1)
                {
                    newState = ((evt.LockA & 0x01) > 0) ? 0 : 1;
                    newState1 = (evt.LockA & 0x80) == 0 ? 2 : 1;    // 在线状态
                    if (newState != doorAndStatus["1"].DoorState || doorAndStatus["1"].LinkState != newState1)
                    {
                        doorAndStatus["1"].DoorState = newState;
                        doorAndStatus["1"].LinkState = newState1;
                        doorAndStatusChanged.Add("1");
                    }
                }

                if (evt.LockB != -1)
                {
                    newState = ((evt.LockB & 0x01) > 0) ? 0 : 1;
                    newState1 = (evt.LockB & 0x80) == 0 ? 2 : 1;    // 在线状态
                    if (newState != doorAndStatus["2"].DoorState || doorAndStatus["2"].LinkState != newState1)
                    {
                        doorAndStatus["2"].DoorState = newState;
                        doorAndStatus["2"].LinkState = newState1;
                        doorAndStatusChanged.Add("2");
                    }
                }

                if (evt.LockC != -1)
                {
                    newState = ((evt.LockC & 0x01) > 0) ? 0 : 1;
                    newState1 = (evt.LockC & 0x80) == 0 ? 2 : 1;    // 在线状态
                    if (newState != doorAndStatus["3"].DoorState || doorAndStatus["3"].LinkState != newState1)
                    {
                        doorAndStatus["3"].DoorState = newState;
                        doorAndStatus["3"].LinkState = newState1;
                        doorAndStatusChanged.Add("3");
                    }
                }

                if (evt.LockD != -1)
                {
                    newState = ((evt.LockD & 0x01) > 0) ? 0 : 1;
                    newState1 = (evt.LockD & 0x80) == 0 ? 2 : 1;    // 在线状态
                    if (newState != doorAndStatus["4"].DoorState || doorAndStatus["4"].LinkState != newState1)
                    {
                        doorAndStatus["4"].DoorState = newState;
                        doorAndStatus["4"].LinkState = newState1;
                        doorAndStatusChanged.Add("4");
                    }
                }

                if (evt.LockS != -1)
                {
                    // Door 5 counts as linked only when both 0x80 and 0x40 are set. Example: LockS
                    // = 0x80 gives LinkState 2.
                    if ((evt.LockS & 0x80) == 0 || (evt.LockS & 0x40) == 0)
                    {
                        newState1 = 2; // 离线状态
                    }
                    else
                    {
                        newState1 = 1; // 在线状态
                    }
                    newState = ((evt.LockS & 0x01) > 0) ? 0 : 1;
                    if (newState != doorAndStatus["5"].DoorState || doorAndStatus["5"].LinkState != newState1)
                    {
                        doorAndStatus["5"].DoorState = newState;
                        doorAndStatus["5"].LinkState = newState1;
                        doorAndStatusChanged.Add("5");
                    }
                }
            }
            // One push per changed door, each with its own sequence number.
            if (doorAndStatusChanged.Count > 0)
            {
                foreach (string st in doorAndStatusChanged)
                {
                    sendAllMsg(getStatus(getReq().ToString(), DahuaUtil.setDahuaDoorNo(devId, st)));
                }
            }
        }

        /**
        * 更新新门禁设备状态，兼容大华第三方
        */
        private void updateNewAccessDevStatus(ReportEventInfo reportEventInfo, string devId, string doorNum)
        {
            // Applies a new-access event to the entry whose key equals Owner. Keys are "1" to "6"
            // and "11", so any other Owner changes nothing. The doorNum parameter is not read; the
            // door comes from evt.Owner.
            DEVICE_EVENT evt = reportEventInfo.evt;
            int alarmState = isAlarmState(evt);
            int relieveAlarmState = isRelieveAlarmState(evt);
            int doorState = doorStateByEventInfo(evt);
            // Leaves early unless the event is an alarm, an alarm release, an alarm package or a
            // door open/close code, so other events never create a status entry.
            if (alarmState != 1 && relieveAlarmState != 1 && reportEventInfo.packgageType != PackageType.ALARM_PKG && doorState < 0)
            {
                return;
            }

            Dictionary<string, DaHuaStatus> doorAndStatus = null;
            if (status.ContainsKey(devId))
            {
                doorAndStatus = status[devId];
            }
            else
            {
                // New entries use DaHuaStatus defaults, not the explicit values used by the
                // old-style paths.
                doorAndStatus = new Dictionary<string, DaHuaStatus>();
                doorAndStatus.Add("1", new DaHuaStatus()); // 默认关闭
                doorAndStatus.Add("2", new DaHuaStatus());// 默认关闭
                doorAndStatus.Add("3", new DaHuaStatus());// 默认关闭
                doorAndStatus.Add("4", new DaHuaStatus());// 默认关闭
                doorAndStatus.Add("5", new DaHuaStatus());// 默认关闭
                doorAndStatus.Add("6", new DaHuaStatus());// 默认关闭
                doorAndStatus.Add("11", new DaHuaStatus());// 默认关闭
                status.Add(devId, doorAndStatus);
            }
            List<string> doorAndStatusChanged = new List<string>();
            // It stays 0 when an alarm package has Owner 11, because no branch below handles that
            // owner.
            int linkState = 0; // 在线状态
            foreach (KeyValuePair<String, DaHuaStatus> kvp in doorAndStatus)
            {
                if (kvp.Key == evt.Owner.ToString())
                {
                    // Alarm packages take their state from the owner's lock byte. Bit 0x04 set
                    // gives DoorState 0, otherwise 1, and bit 0x01 clear gives LinkState 2,
                    // otherwise 1. Owners 5 and 6 both read LockS. Nothing is pushed when door,
                    // link and alarm all match the stored values.
                    if (reportEventInfo.packgageType == PackageType.ALARM_PKG)
                    {
                        if (evt.Owner == 1)
                        {
                            doorState = ((evt.LockA & 0x04) > 0) ? 0 : 1; // 硬件门状态
                            linkState = (evt.LockA & 0x01) == 0 ? 2 : 1; // 在线状态
                        }
                        else if (evt.Owner == 2)
                        {
                            doorState = ((evt.LockB & 0x04) > 0) ? 0 : 1; // 硬件门状态
                            linkState = (evt.LockB & 0x01) == 0 ? 2 : 1; // 在线状态
                        }
                        else if (evt.Owner == 3)
                        {
                            doorState = ((evt.LockC & 0x04) > 0) ? 0 : 1; // 硬件门状态
                            linkState = (evt.LockC & 0x01) == 0 ? 2 : 1; // 在线状态
                        }
                        else if (evt.Owner == 4)
                        {
                            doorState = ((evt.LockD & 0x04) > 0) ? 0 : 1; // 硬件门状态
                            linkState = (evt.LockD & 0x01) == 0 ? 2 : 1; // 在线状态
                        }
                        else if (evt.Owner == 5 || evt.Owner == 6)
                        {
                            doorState = ((evt.LockS & 0x04) > 0) ? 0 : 1; // 硬件门状态
                            linkState = (evt.LockS & 0x01) == 0 ? 2 : 1; // 在线状态
                        }
                        if (doorState == doorAndStatus[kvp.Key].DoorState && doorAndStatus[kvp.Key].LinkState == linkState && doorAndStatus[kvp.Key].AlarmState == alarmState)
                        {
                            break;
                        }
                        doorAndStatus[kvp.Key].DoorState = doorState;
                        doorAndStatus[kvp.Key].LinkState = linkState;
                        doorAndStatus[kvp.Key].AlarmState = alarmState;
                        doorAndStatusChanged.Add(kvp.Key);
                        break;
                    }
                    // Alarm and release events change only AlarmState, and are pushed only when it
                    // actually changes.
                    if (alarmState == 1)
                    {
                        if (doorAndStatus[kvp.Key].AlarmState == alarmState)
                        {
                            break;
                        }
                        doorAndStatus[kvp.Key].AlarmState = alarmState;
                        doorAndStatusChanged.Add(kvp.Key);
                        break;
                    }
                    else if (relieveAlarmState == 1)
                    {
                        if (doorAndStatus[kvp.Key].AlarmState == 0)
                        {
                            break;
                        }
                        doorAndStatus[kvp.Key].AlarmState = 0;
                        doorAndStatusChanged.Add(kvp.Key);
                        break;
                    }
                    else if (doorState < 0)
                    {
                        break;
                    }
                    else if (doorAndStatus[kvp.Key].AlarmState != 0)
                    {
                        doorAndStatus[kvp.Key].AlarmState = 0;
                        doorAndStatusChanged.Add(kvp.Key);
                    }
                    if (doorAndStatus[kvp.Key].DoorState == doorState)
                    {
                        break;
                    }
                    doorAndStatus[kvp.Key].DoorState = doorState;
                    if (doorAndStatusChanged.Contains(kvp.Key))
                    {
                        break;
                    }
                    doorAndStatusChanged.Add(kvp.Key);
                    break;
                }
            }
            if (doorAndStatusChanged.Count > 0)
            {
                foreach (string st in doorAndStatusChanged)
                {
                    sendAllMsg(getStatus(getReq().ToString(), DahuaUtil.setDahuaDoorNo(devId, st)));
                }
            }


        }

        /**
        * 判断事件是否为报警事件
        */
        public int isAlarmState(DEVICE_EVENT evt)
        {
            // Returns 1 for ten fixed new-access event codes, 0 otherwise.
            // updateNewAccessDevStatus treats 1 as an alarm event.
            int alarmState = 0;
            if (evt.EventType == 45332 ||
                evt.EventType == 45320 ||
                evt.EventType == 45321 ||
                evt.EventType == 45331 ||
                evt.EventType == 45605 ||
                evt.EventType == 45318 ||
                evt.EventType == 45346 ||
                evt.EventType == 45348 ||
                evt.EventType == 45353 ||
                evt.EventType == 45317)
            { alarmState = 1; }
            return alarmState;
        }

        /**
        * 判断事件是否为解除报警事件
        */
        public int isRelieveAlarmState(DEVICE_EVENT evt)
        {
            // Returns 1 for eight fixed codes that updateNewAccessDevStatus treats as clearing the
            // alarm, 0 otherwise.
            int relieveAlarmState = 0;
            if (evt.EventType == 45333 ||
                evt.EventType == 45327 ||
                evt.EventType == 45328 ||
                evt.EventType == 45326 ||
                evt.EventType == 45325 ||
                evt.EventType == 45324 ||
                evt.EventType == 45323 ||
                evt.EventType == 45322)
            { relieveAlarmState = 1; }
            return relieveAlarmState;
        }

        /**
        * 判断事件硬件开关状态
        */
        public int doorStateByEventInfo(DEVICE_EVENT evt)
        {
            // Returns 0 for code 45315, 1 for 45313, and -1 for every other code. Callers read -1
            // as not a door open/close event.
            int doorState = -1;
            if (evt.EventType == 45315)
            { doorState = 0; }
            else if (evt.EventType == 45313)
            { doorState = 1; }
            return doorState;
        }

        /// <summary>
        /// Builds the status reply for a platform door number. The number is split into device id
        /// and door key, looked up in the table, and the door is renamed to its configured number.
        /// An unknown door gets a fresh default status, which is not stored. A blank number, or one
        /// without a door part, returns "", and callers then send nothing.
        /// </summary>
        private string getStatus(string req, string doorNo)
        {
            DaHuaStatus devState = null;
            if (!string.IsNullOrWhiteSpace(doorNo))
            {
                string doorNum = DahuaUtil.getDahuaDoorNo(doorNo);
                string devId = DahuaUtil.getDahuaDeviceId(doorNo);
                if (!string.IsNullOrWhiteSpace(doorNum))
                {
                    if (status.ContainsKey(devId) && status[devId].ContainsKey(doorNum))
                    {
                        devState = status[devId][doorNum];
                    }
                    if (devState == null)
                        devState = new DaHuaStatus();
                    doorNum = mappingDoorNum(doorNum);
                    // Writes the mapped number onto the stored entry itself, so the entry keeps
                    // the last DoorNo that was requested for it.
                    devState.DoorNo = DahuaUtil.setDahuaDoorNo(devId, doorNum);
                    return xmlManage.getStatusXml(req, devState);
                }
            }
            return string.Empty;
        }
    }
}
