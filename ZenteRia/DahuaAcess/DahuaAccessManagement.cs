/*
 * Forwards door events from the local access-control system to TCP clients that speak an XML
 * message protocol, and answers those clients' requests. Published events are queued by
 * receiveEvent and drained by doHandleEvents on one background thread. There handleEvent filters
 * door events, turns each into an EventID and door number, broadcasts it as XML to every connected
 * client, and records per-door lock and link state, broadcasting each change. The listener hands
 * every client connection to GetAnswer, which reads MESSAGE requests and replies on the same
 * connection. Both paths share the status table and the req sequence counter, and nothing is
 * subscribed or listened for until init runs.
 */
using SysaniaCommon;
using ZenteRia.Config;
using MidaNo;
using ZenteRia.Events;
using ZenteRia.Model;
using ZenteRia.Model.Event;
using NormeTec;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Xml;
using SysaniaCommon.Network;
using SysaniaCommon.Events;

namespace ZenteRia.DahuaAcess
{
    public class DahuaAccessManagement
    {
        /// <summary>
        /// Single shared instance. The constructor is private, so every caller uses the same queue,
        /// listener and status table.
        /// </summary>
        public static readonly DahuaAccessManagement Instance = new DahuaAccessManagement();

        /// <summary>
        /// The one consumer thread. init creates it only while it is still null, so repeated init
        /// calls do not start a second consumer.
        /// </summary>
        private Thread handleThread = null;

        /// <summary>
        /// Events waiting for doHandleEvents. It is touched only inside _lockQueue. _signalQueue
        /// wakes the consumer after each enqueue.
        /// </summary>
        private Queue<ReportEventInfo> _logQueue = new Queue<ReportEventInfo>();
        private AutoResetEvent _signalQueue = new AutoResetEvent(false);
        private readonly Object _lockQueue = new Object();

        /// <summary>
        /// Created by loadClientServices. sendAllMsg iterates its getClients() to broadcast.
        /// </summary>
        private TcpListenerPlus Server = null;

        /// <summary>
        /// Outer key is a device IP and inner key is a door number string ("1" to "6" and "11").
        /// updateStatus creates the inner map the first time that IP reports a status.
        /// </summary>
        private Dictionary<string, Dictionary<string, DaHuaStatus>> status = new Dictionary<string, Dictionary<string, DaHuaStatus>>();

        /// <summary>
        /// Last sequence number handed out by getReq. It stays within 1..65535 once used.
        /// </summary>
        private int req = 0;

        private DahuaAccessManagement()
        {
        }

        /// <summary>
        /// When the feature flag is off nothing is started and true is returned. Otherwise the
        /// result is whether the listener could be created.
        /// </summary>
        public bool init()
        {
            if (AppConfig.Instance.uploadDahuaAccess)
            {
                EventAggregator.Instance.GetEvent<PublishEvents>().Subscribe(receiveEvent);
                if (handleThread == null)
                {
                    handleThread = new Thread(new ThreadStart(doHandleEvents));
                    handleThread.IsBackground = true;
                    handleThread.Start();
                }
                return loadClientServices();
            }
            return true;
        }


        /// <summary>
        /// Handler for PublishEvents. It accepts a list of events or a single event, and silently
        /// drops any other payload type. The signal is still set in that case, so the consumer just
        /// wakes to an empty queue.
        /// </summary>
        private void receiveEvent(Object currentList)
        {
            lock (_lockQueue)
            {
                if (currentList is List<ReportEventInfo>)
                {
                    foreach (ReportEventInfo item in currentList as List<ReportEventInfo>)
                    {
                        _logQueue.Enqueue(item);
                    }
                }
                else if (currentList is ReportEventInfo)
                {
                    _logQueue.Enqueue(currentList as ReportEventInfo);
                }

                // The AutoResetEvent collapses several Set calls into one wake. This does not lose
                // events, because the consumer drains the whole queue on each wake.
                _signalQueue.Set();
            }
        }

        /// <summary>
        /// Consumer loop that never returns. Events are copied out under the lock and processed
        /// outside it, so publishers are not held up by the database lookups and network writes in
        /// handleEvent.
        /// </summary>
        private void doHandleEvents()
        {
            List<ReportEventInfo> list = new List<ReportEventInfo>();
            while (true)
            {
                _signalQueue.WaitOne(-1);
                lock (_lockQueue)
                {
                    while (_logQueue.Count > 0)
                    {
                        list.Add(_logQueue.Dequeue());
                    }
                }
                foreach (ReportEventInfo item in list)
                {
                    handleEvent(item);
                }
                // The same list is reused for every batch, so it must be cleared after each one or
                // events would be handled again.
                list.Clear();
            }
        }

        /// <summary>
        /// Creates a listener on every local interface at the configured port and wires GetAnswer
        /// as the per-connection handler. Any exception during creation makes the result false.
        /// </summary>
        public bool loadClientServices()
        {
            bool ans = true;
            try
            {
                Server = new TcpListenerPlus(IPAddress.Any, AppConfig.Instance.dahuaPort);
                Server.OnThreadTaskRequest += GetAnswer;
            }
            catch
            {
                ans = false;
            }
            return ans;
        }


        /// <summary>
        /// Runs once per client connection. The listener passes the TcpClient as sender. Messages
        /// are read one at a time until a socket or IO error is rethrown, which ends this handler.
        /// Any other exception is only logged, so a malformed request does not drop the connection.
        /// </summary>
        private void GetAnswer(Object sender, EventArgs e)
        {
            TcpClient tcpClient = (TcpClient)sender;

            using (DahuaNetWorkStream _netStream = new DahuaNetWorkStream(tcpClient.GetStream()))
            {
                while (true)
                {
                    try
                    {
                        string msg;
                        _netStream.Read(out msg);
                        if (!string.IsNullOrWhiteSpace(msg))
                        {
                            // Messages that contain the text PWD, such as AUTH requests, are kept
                            // out of the debug log.
                            if (!msg.Contains("PWD"))
                            {
                                Logger.Debug(msg);
                            }
                            handleDahuaMsg(msg, tcpClient);
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.Exception(ex);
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

        /// <summary>
        /// Only event types 0x1000 to 0x11FF are handled. The event also needs a device with a
        /// non-empty currentIP, because that IP keys both the outgoing XML and the status table.
        /// </summary>
        private void handleEvent(ReportEventInfo evt)
        {
            //只取门相关的记录
            if (evt.evtType >= 0x1000 && evt.evtType <= 0x11FF)
            {
                if (evt != null && evt.device != null && !string.IsNullOrWhiteSpace(evt.device.currentIP))
                {
                    string doorNum = getDoorNum(evt);
                    reportEvent(evt, doorNum);
                    if (evt.havStatus())
                    {
                        // Door number "11" sends the lock bits to the dedicated "11" status slot
                        // instead of doors 1 to 5.
                        updateStatus(evt.evt, evt.device.currentIP, "11".Equals(doorNum));
                    }
                }
            }
        }



        /// <summary>
        /// Derives the door number string from the event type and its Owner. An Owner outside 1..14
        /// always gives "". Types 0x1100-0x11FF give "11". Types below 0x1020 give the owner
        /// itself, but only for owners 1 to 4. Types 0x10C0 and up give "5". Types 0x1020-0x10BF go
        /// through the device's door tunnel lookup. Examples: owner 3 with type 0x1010 gives "3".
        /// Owner 6 with type 0x1010 falls through to "". Owner 2 with type 0x1150 gives "11".
        /// </summary>
        private string getDoorNum(ReportEventInfo evt)
        {
            int evtType = evt.evtType;
            int owner = evt.evt.Owner;
            if (evt.evt.Owner > 0 && evt.evt.Owner < 15)
            {
                if (evtType >= 0x1100 && evtType <= 0x11FF)
                {
                    return "11";
                }
                else if (evtType < 0x1020)
                {
                    if (owner >= 1 && owner <= 4)
                    {
                        return evt.evt.Owner.ToString();
                    }
                }
                else if (evtType >= 0x10C0 && evtType < 0x8000)
                {
                    return "5";
                }
                else
                {
                    AccessDevice device = evt.device as AccessDevice;
                    if (device != null)
                    {
                        if (device is FourGAccessDevice)
                        {
                            // The door list is indexed with owner - 1, so owner 1 selects the
                            // first door.
                            return (device as FourGAccessDevice).toDeviceTunnel((device as FourGAccessDevice).FourGDoors[owner - 1]).ToString();
                        }
                        else if (owner > 0 && owner <= 10)
                        {
                            return device.toDeviceTunnel(device.Doors[owner - 1]).ToString();
                        }
                    }
                }
            }

            return "";
        }

        /// <summary>
        /// Translates the internal event type into the outgoing numeric EventID through the table
        /// below. Types with no entry keep the ID 0, and nothing is sent for them. Card numbers
        /// above SysaniaServerInfo.FingerID are masked with 0x80FFFFFFFF first, which keeps only
        /// bit 39 and the low 32 bits before the number is reported and looked up.
        /// </summary>
        private void reportEvent(ReportEventInfo evt, string doorNum)
        {
            DahuaEvent dataEvt = new DahuaEvent();
            int dahuaEvtId = 0;
            long realCardNum = evt.evt.CardNum;
            if (realCardNum > SysaniaServerInfo.FingerID)
            {
                realCardNum = realCardNum & 0x80FFFFFFFF;
            }
            switch (evt.evtType)
            {
                case 0x10F0:
                    dahuaEvtId = 1;
                    break;
                case 0x10F1:
                    dahuaEvtId = 2;
                    break;
                case 0x1080:
                case 0x1088:
                    dahuaEvtId = 3;
                    break;
                case 0x1073:
                case 0x1084:
                    dahuaEvtId = 5;
                    break;
                case 0x1086:
                    dahuaEvtId = 7;
                    break;
                case 0x1087:
                    dahuaEvtId = 8;
                    break;
                case 0x1083:
                    dahuaEvtId = 9;
                    break;
                case 0x1092:
                    dahuaEvtId = 10;
                    break;
                case 0x1004:
                case 0x1005:
                case 0x1006:
                case 0x1007:
                    dahuaEvtId = 15;
                    break;
                case 0x1030:
                case 0x1031:
                case 0x1032:
                case 0x1033:
                case 0x10A1:
                case 0x10D1:
                    dahuaEvtId = 16;
                    break;
                case 0x101C:
                case 0x10E0:
                case 0x111C:
                    dahuaEvtId = 18;
                    break;
                case 0x1013:
                case 0x10C1:
                case 0x10D8:
                case 0x1113:
                    dahuaEvtId = 19;
                    break;
                case 0x1014:
                case 0x10C0:
                case 0x10D9:
                case 0x1114:
                    dahuaEvtId = 20;
                    break;
                case 0x1010:
                case 0x1017:
                case 0x10CB:
                case 0x1110:
                    dahuaEvtId = 21;
                    break;
                case 0x1018:
                    dahuaEvtId = 22;
                    break;
                case 0x1093:
                    dahuaEvtId = 23;
                    break;
                case 0x1094:
                    dahuaEvtId = 36;
                    break;
                case 0x10E2:
                case 0x10E4:
                case 0x11E2:
                case 0x11E4:
                    dahuaEvtId = 42;
                    break;
                default:
                    break;
            }

            if (dahuaEvtId != 0)
            {
                dataEvt.DoorIP = evt.device.currentIP;
                dataEvt.DoorNo = doorNum;
                dataEvt.EventID = dahuaEvtId;
                dataEvt.EventName = evt.sysaniaEvent.eventName;
                try
                {
                    // The raw event time is formatted as a hex string for longToDateTime. If
                    // parsing fails, the event is still sent, stamped with the current local time.
                    dataEvt.EventTime = CommonHandler.longToDateTime(evt.evt.EventTime.ToString("X")).ToString("yyyy-MM-dd HH:mm:ss");
                }
                catch (Exception ex)
                {
                    Logger.Debug($"DahuaAccessManagement.reportEvent 343 long 错误时间解析：{evt.evt.EventTime.ToString("X")}  EventID：{dahuaEvtId}  EventName：{evt.sysaniaEvent.eventName}  DoorIP：{dataEvt.DoorIP}  DoorNo：{dataEvt.DoorNo}");
                    dataEvt.EventTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                }
                dataEvt.CardNo = realCardNum.ToString();

                // Employee details are looked up only for a positive card number, and only the
                // first matching row is used. When there is no match, the name, department and
                // number fields stay unset.
                if (realCardNum > 0)
                {
                    DataTable tb = DataBaseRequestHandleCenter.Instance.localRequestDataTable($"select * from employee join ids on employee.wi=ids.wi where ids.id={realCardNum} ");
                    if (tb != null && tb.Rows.Count > 0)
                    {
                        dataEvt.EmpName = tb.Rows[0]["NM"].ToString();
                        dataEvt.DeptName = tb.Rows[0]["DPT"] != null ? tb.Rows[0]["DPT"].ToString() : "";
                        dataEvt.EmpNo = tb.Rows[0]["NUM"] != null ? tb.Rows[0]["NUM"].ToString() : "";
                    }
                } 

                // Each broadcast event takes a fresh sequence number from getReq.
                sendAllMsg(XMLManagement.Instance.getEventXml(getReq().ToString(), dataEvt));
            }
        }


        /// <summary>
        /// Writes one message to every connected client as UTF-8 (code page 65001). A failure on
        /// one client is logged and does not stop delivery to the others. Empty or whitespace
        /// payloads are not sent.
        /// </summary>
        private void sendAllMsg(string rsp)
        {
            if (!string.IsNullOrWhiteSpace(rsp))
            {
                Logger.Debug(rsp);
                foreach (TcpClient tcpClient in Server.getClients())
                {
                    if (tcpClient.Connected)
                    {
                        try
                        {
                            using (DahuaNetWorkStream _netStream = new DahuaNetWorkStream(tcpClient.GetStream()))
                            {
                                _netStream.WriteMsg(rsp, 65001);
                            }
                        }
                        catch (Exception ex)
                        {
                            Logger.Exception(ex);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Parses one request whose root element is MESSAGE. NAME selects the command, and SEQNO is
        /// echoed back as the reply's sequence number. Unknown commands give an empty reply, so
        /// nothing is written. A missing attribute or child element throws, and GetAnswer logs that
        /// and keeps reading.
        /// </summary>
        private void handleDahuaMsg(string msg, TcpClient client)
        {
            XmlDocument xml = new XmlDocument();
            // With no resolver, external entities and DTD references in client XML are not
            // fetched.
            xml.XmlResolver = null;
            xml.LoadXml(msg);
            XmlNode node = xml.SelectSingleNode("MESSAGE");
            if (node != null)
            {
                string cmd = node.Attributes["NAME"].Value.ToString();
                string req = node.Attributes["SEQNO"].Value.ToString();
                string retMsg = string.Empty;
                switch (cmd)
                {
                    case "ACTIVE":
                        retMsg = XMLManagement.Instance.getKeepLinkXml(req);
                        break;
                    case "DOORSTATE":
                        retMsg = getStatus(req, node.SelectSingleNode("DoorIP").InnerText, node.SelectSingleNode("DoorNo").InnerText);
                        break;
                    case "OPENDOOR":
                        retMsg = XMLManagement.Instance.getOpenDoorXml(req, node.SelectSingleNode("DoorIP").InnerText, node.SelectSingleNode("DoorNo").InnerText);
                        break;
                    case "DOORCMD":
                        retMsg = XMLManagement.Instance.getRemoteCmdXml(req, node.SelectSingleNode("DoorIP").InnerText, node.SelectSingleNode("DoorNo").InnerText, node.SelectSingleNode("CmdNo").InnerText);
                        break;
                    case "GETEMPDATA":
                        retMsg = XMLManagement.Instance.getEmplooyeeXml(req, node.SelectSingleNode("EmpNo").InnerText);
                        break;
                    case "GETEMPPHOTO":
                        retMsg = XMLManagement.Instance.getPhotoXml(req, node.SelectSingleNode("EmpNo").InnerText);
                        break;
                    case "AUTH":
                        retMsg = XMLManagement.Instance.getAuthXml(req, node.SelectSingleNode("PWD").InnerText);
                        break;
                    default:
                        break;
                }
                if (!string.IsNullOrWhiteSpace(retMsg))
                {
                    using (DahuaNetWorkStream _netStream = new DahuaNetWorkStream(client.GetStream()))
                    {
                        Logger.Debug(retMsg);
                        _netStream.WriteMsg(retMsg, 65001);
                    }
                }
            }
        }

        /// <summary>
        /// Increments and returns the shared sequence number, wrapping to 1 after 65535. For
        /// example, 65535 is followed by 1, so 0 is never returned.
        /// </summary>
        public int getReq()
        {
            req++;
            if (req > 65535) req = 1;
            return req;
        }

        /// <summary>
        /// Decodes lock bytes into DoorState and LinkState. A value of -1 means that lock is not
        /// reported. Bit 0x01 set gives DoorState 0, otherwise 1. Bit 0x80 clear gives LinkState 2,
        /// otherwise 1. For example, LockA 0x81 gives state 0 and link 1. Only doors whose stored
        /// state actually changed are broadcast.
        /// </summary>
        private void updateStatus(DEVICE_EVENT evt, string ip, bool cash2)
        {
            Dictionary<string, DaHuaStatus> _status = null;
            if (status.ContainsKey(ip))
            {
                _status = status[ip];
            }
            else
            {
                _status = new Dictionary<string, DaHuaStatus>()
                    {
                        { "1",new DaHuaStatus() },
                        { "2",new DaHuaStatus() },
                        { "3",new DaHuaStatus() },
                        { "4",new DaHuaStatus() },
                        { "5",new DaHuaStatus() },
                        { "6",new DaHuaStatus() },
                        { "11",new DaHuaStatus() }
                    };
                status.Add(ip, _status);
            }
            List<string> doorlist = new List<string> { };
            int state = 0, link = 0;
            // For a door "11" event only LockA is read, and it is stored in the "11" slot. The B,
            // C, D and S bytes are ignored.
            if (cash2 && evt.LockA != -1)
            {
                state = (evt.LockA & 0x01) > 0 ? 0 : 1;
                link = (evt.LockA & 0x80) == 0 ? 2 : 1;
                if (state != _status["11"].DoorState || _status["11"].LinkState != link)
                {
                    _status["11"].DoorState = (evt.LockA & 0x01) > 0 ? 0 : 1;
                    _status["11"].LinkState = (evt.LockA & 0x80) == 0 ? 2 : 1;
                    doorlist.Add("11");
                }
            }
            else
            {
                if (evt.LockA != -1)
                {
                    state = (evt.LockA & 0x01) > 0 ? 0 : 1;
                    link = (evt.LockA & 0x80) == 0 ? 2 : 1;
                    if (state != _status["1"].DoorState || _status["1"].LinkState != link)
                    {
                        _status["1"].DoorState = state;
                        _status["1"].LinkState = link;
                        doorlist.Add("1");
                    }
                }
                if (evt.LockB != -1)
                {
                    state = (evt.LockB & 0x01) > 0 ? 0 : 1;
                    link = (evt.LockB & 0x80) == 0 ? 2 : 1;
                    if (state != _status["2"].DoorState || _status["2"].LinkState != link)
                    {
                        _status["2"].DoorState = state;
                        _status["2"].LinkState = link;
                        doorlist.Add("2");
                    }
                }
                if (evt.LockC != -1)
                {
                    state = (evt.LockC & 0x01) > 0 ? 0 : 1;
                    link = (evt.LockC & 0x80) == 0 ? 2 : 1;
                    if (state != _status["3"].DoorState || _status["3"].LinkState != link)
                    {
                        _status["3"].DoorState = state;
                        _status["3"].LinkState = link;
                        doorlist.Add("3");
                    }
                }
                if (evt.LockD != -1)
                {
                    state = (evt.LockD & 0x01) > 0 ? 0 : 1;
                    link = (evt.LockD & 0x80) == 0 ? 2 : 1;
                    if (state != _status["4"].DoorState || _status["4"].LinkState != link)
                    {
                        _status["4"].DoorState = state;
                        _status["4"].LinkState = link;
                        doorlist.Add("4");
                    }
                }
                if (evt.LockS != -1)
                {
                    // LockS counts as linked only when both 0x80 and 0x40 are set. For example,
                    // 0xC0 gives link 1 and state 1, while 0x81 gives link 2 and state 0.
                    if ((evt.LockS & 0x80) == 0 || (evt.LockS & 0x40) == 0)
                    {
                        link = 2;
                    }
                    else
                    {
                        link = 1;
                    }
                    state = (evt.LockS & 0x01) > 0 ? 0 : 1;
                    if (state != _status["5"].DoorState || _status["5"].LinkState != link)
                    {
                        _status["5"].DoorState = state;
                        _status["5"].LinkState = link;
                        doorlist.Add("5");
                    }
                }
            }
            if (doorlist.Count > 0)
            {
                foreach (string doorno in doorlist)
                {
                    sendAllMsg(getStatus(getReq().ToString(), ip, doorno));
                }
            }
        }

        /// <summary>
        /// Builds the status XML for one door. An IP or door with no stored entry gets a default
        /// DaHuaStatus. DoorIP and DoorNo are written onto the stored object itself before it is
        /// serialized.
        /// </summary>
        private string getStatus(string req, string ip, string doorNo)
        {
            DaHuaStatus data = null;
            if (status.ContainsKey(ip) && status[ip].ContainsKey(doorNo))
            {
                data = status[ip][doorNo];
            }
            if (data == null)
            {
                data = new DaHuaStatus();
            }
            data.DoorIP = ip;
            data.DoorNo = doorNo;
            return XMLManagement.Instance.getStatusXml(req, data);
        }
    }
}
