/*
 * Drives one access controller. fillDoor loads fifteen door numbers into FourGDoors from a
 * database row: five r, five f and five ic columns, plus four relay values. ValidDevDoorNo,
 * haveDoors, toDeviceTunnel and getDoorNum use that table to translate between server tunnel
 * numbers and device channel numbers. addRequest queues a request and, when the device is online
 * with an IP, has handleFourGRequest pick the next one (fingerprint requests before the base
 * queue) and write it into the shared buffer, then sendSocket sends those bytes over UDP to port
 * 1000. Only one request is in flight at a time, and fillDoor must run before any door lookup.
 */
using SysaniaCommon;
using MidaNo.Message;
using MidaNo.Request;
using NormeTec;
using ZenteRia.Config;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net.Sockets;
using System.Windows.Forms;

namespace MidaNo
{
    public class FourGAccessDevice : AccessDevice
    {
        /// <summary>
        /// Starts a day in the past so the first request never waits for the send spacing below.
        /// </summary>
        private DateTime lastSendRequestTime = DateTime.Now.AddDays(-1);
        /// <summary>
        /// Minimum gap in milliseconds between sends of requests that set needDelay; a request due
        /// 100 ms after the last send waits about 200 ms more.
        /// </summary>
        private readonly int timeDelay = 300;
        /// <summary>
        /// Per-instance monitor. C# lock is re-entrant, so addRequest can hold it while
        /// handleFourGRequest and sendSocket take it again on the same thread without deadlocking.
        /// </summary>
        private readonly Object _lock = new Object();

        public FourGAccessDevice()
        {
            timeout = 60;
        }

        //四代新版
        public ControllerRequestBase getFourGCurrentRequest()
        {
            // Prefers the ordinary request while it is still pending (not handled, sends left);
            // otherwise reports the fingerprint request, which may be null.
            var request = currentRequest;
            if (request != null && !request.bHandled && request.requestTimes > 0)
            {
                return request;
            }
            request = currentFingerRequest;
            return request;
        }

        /// <summary>
        /// Returns the number of bytes written into buffer1 for the next request, or 0 when one is
        /// still in flight or nothing is queued.
        /// </summary>
        public int handleFourGRequest(byte[] buffer1)
        {
            lock (_lock)
            {
                // A request with sends left that has not timed out blocks new ones: the method
                // only logs how long it has waited and returns 0 without touching the buffer.
                var currentRequest2 = getFourGCurrentRequest();
                //如果当前有请求
                if (currentRequest2 != null && currentRequest2.requestTimes > 0 && !currentRequest2.OverTime)
                {
                    var status = new TimeSpan(DateTime.Now.Ticks - currentRequest2.sendTime.Ticks).TotalSeconds;
                    Logger.Debug(string.Format("{0}:---四代新版请求：{1},正在处理中...已经耗时{2}秒", deviceName, currentRequest2, status.ToString("f2")));
                    return 0;
                }
                if (currentRequest2 != null)
                {
                    Logger.Debug(string.Format("{0}:---四代新版请求：{1} 不满足条件,", deviceName, currentRequest2));
                }
                // Reaching here means the last request is finished, exhausted or timed out, so
                // both current slots are cleared before the queues are read.
                currentFingerRequest = null;
                currentRequest = null;
                currentRequest2 = null;
                int length = 0;
                // Takes requests until one writes bytes; a request whose SendRequest returns 0 or
                // less is marked spent (requestTimes 0) and dropped, and the next is tried.
                while (true)
                {
                    if (currentRequest2 == null)
                    {
                        currentRequest2 = getRequest();
                    }
                    if (currentRequest2 == null) break;
                    // Busy-waits, pumping Windows messages, until timeDelay ms have passed since
                    // the last successful send; requests without needDelay skip this.
                    while (currentRequest2.needDelay && new TimeSpan(DateTime.Now.Ticks - lastSendRequestTime.Ticks).TotalMilliseconds < timeDelay)
                    {
                        Application.DoEvents();
                    }
                    // sendTime is stamped even when nothing was written, and the in-flight check
                    // above measures elapsed time from it.
                    length = currentRequest2.SendRequest(buffer1);
                    currentRequest2.sendTime = DateTime.Now;
                    Logger.Debug(String.Format("{0}:---处理新版四代请求：{1},长度为{2}", deviceName, currentRequest2, length));
                    // A successful build uses one of the request's allowed sends and resets the
                    // spacing clock; the loop stops so only one request goes out per call.
                    if (length > 0)
                    {
                        lastSendRequestTime = DateTime.Now;
                        currentRequest2.requestTimes--;
                        break;
                    }
                    currentRequest2.requestTimes = 0;
                    currentRequest2 = null;
                    getFourGCurrentRequest();
                }
                return length;
            }
        }

        /// <summary>
        /// Fingerprint requests take priority: the first in FingerRequestList is removed under the
        /// writer lock and becomes currentFingerRequest. Only when that list is empty does the base
        /// queue supply one; null when both are empty.
        /// </summary>
        public override ControllerRequestBase getRequest()
        {
            FingerRequest fingerRequest = null;
            // Waits up to 100 ms; ReaderWriterLock throws ApplicationException on timeout.
            rwlocker.AcquireWriterLock(100);
            try
            {
                if (FingerRequestList.Count > 0)
                {
                    fingerRequest = FingerRequestList[0];
                    fingerRequest.NeedAnswerRequest = true;
                    FingerRequestList.Remove(fingerRequest);
                }
            }
            finally
            {
                rwlocker.ReleaseWriterLock();
            }
            if (fingerRequest != null)
            {
                Logger.Debug(string.Format("{0}:获取四代指纹请求------{1}", deviceName, fingerRequest));
                if (fingerRequest.NeedAnswerRequest)
                {
                    currentFingerRequest = fingerRequest;
                }
                else
                {
                    currentFingerRequest = null;
                }
            }
            else
            {
                var requestBase = base.getRequest();
                if (requestBase != null) return requestBase;
            }
            return fingerRequest;
        }

        /// <summary>
        /// Queues a request without triggering a send. Returns false only if adding to requestQueue
        /// throws; a null request is ignored and still reports true.
        /// </summary>
        public bool FourGAddRequest(MidaNo.Request.ControllerRequestBase type)
        {
            bool result = true;
            if (type != null)
            {
                Logger.Debug(string.Format("{0}:四代新增请求------{1}", deviceName, type));
                rwlocker.AcquireWriterLock(100);
                try
                {
                    requestQueue.Add(type);
                }
                catch
                {
                    result = false;
                }
                finally
                {
                    rwlocker.ReleaseWriterLock();
                }
            }
            return result;
        }

        /// <summary>
        /// Always returns true; when offline or without an IP the request just waits in the queue
        /// for a later handleFourGRequest call.
        /// </summary>
        public override bool addRequest(MidaNo.Request.ControllerRequestBase type)
        {
            base.addRequest(type);
            //如果在线而且IP存在就直接调用处理生成数据
            if (Online && !string.IsNullOrWhiteSpace(type.controller.currentIP))
            {
                // Held from building to sending, so no other request fills the shared buffer between.
                lock (_lock)
                {
                    int len = handleFourGRequest(buffer);
                    if (len > 0)
                    {
                        sendSocket(buffer, len);
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// One UDP socket shared by every instance of this class; each send names its destination
        /// explicitly.
        /// </summary>
        public static readonly UdpClient client = new UdpClient();

        /// <summary>
        /// Copies the first length bytes of data into a new array and sends them to currentIP on
        /// port 1000; zero or negative length sends nothing.
        /// </summary>
        public void sendSocket(byte[] data, int length)
        {
            if (length > 0)
            {
                lock (_lock)
                {
                    Logger.Debug(string.Format("{1}:1000发送Data：{0}", BitConverter.ToString(data, 0, length), currentIP));
                    var b = new byte[length];
                    Array.Copy(data, 0, b, 0, length);
                    client.Send(b, length, currentIP, 1000);
                }
            }
        }

        public bool addRequestNotHandle(MidaNo.Request.ControllerRequestBase type)
        {
            base.addRequest(type);
            return true;
        }

        /// <summary>
        /// byte.Parse throws on anything but a number from 0 to 255, so every dc, r, f and ic
        /// column must hold one. FourGDoors is rebuilt here in the order r1..r5, f1..f5, ic1..ic5.
        /// </summary>
        protected override void fillDoor(DataRow row)
        {
            dc = byte.Parse(row["dc"].ToString());
            r1 = byte.Parse(row["r1"].ToString());
            r2 = byte.Parse(row["r2"].ToString());
            r3 = byte.Parse(row["r3"].ToString());
            r4 = byte.Parse(row["r4"].ToString());
            r5 = byte.Parse(row["r5"].ToString());
            f1 = byte.Parse(row["f1"].ToString());
            f2 = byte.Parse(row["f2"].ToString());
            f3 = byte.Parse(row["f3"].ToString());
            f4 = byte.Parse(row["f4"].ToString());
            f5 = byte.Parse(row["f5"].ToString());
            ic1 = byte.Parse(row["ic1"].ToString());
            ic2 = byte.Parse(row["ic2"].ToString());
            ic3 = byte.Parse(row["ic3"].ToString());
            ic4 = byte.Parse(row["ic4"].ToString());
            ic5 = byte.Parse(row["ic5"].ToString());
            FourGDoors = new byte[15];
            refreshFourGDoors();
            //如果是新的四代设备
            if (row["jlm1"] != null && !string.IsNullOrWhiteSpace(row["jlm1"].ToString()))
            {
                // Relay columns are read only when not blank (DBNull prints as empty), and a blank
                // one keeps the previous value; indexing a column the table lacks still throws.
                jlm1 = byte.Parse(row["jlm1"].ToString());
            }
            if (row["jlm2"] != null && !string.IsNullOrWhiteSpace(row["jlm2"].ToString()))
            {
                jlm2 = byte.Parse(row["jlm2"].ToString());
            }
            if (row["jlm3"] != null && !string.IsNullOrWhiteSpace(row["jlm3"].ToString()))
            {
                jlm3 = byte.Parse(row["jlm3"].ToString());
            }
            if (row["jlm4"] != null && !string.IsNullOrWhiteSpace(row["jlm4"].ToString()))
            {
                jlm4 = byte.Parse(row["jlm4"].ToString());
            }
        }

        //有效的设备通道号
        public override bool ValidDevDoorNo(byte doornum)
        {
            // Maps a device channel back to the server tunnels toDeviceTunnel sends to it and
            // checks FourGDoors: 5 to 1, 6 to 10, 7..10 to 11..14, 11 to 15, and 1..4 to 2n or
            // 2n+1 (3 accepts 6 or 7). Anything else, including 0, is invalid.
            if (doornum == 5)
            {
                return FourGDoors.Contains((byte)1);
            }
            else if (doornum == 6)
            {
                return FourGDoors.Contains((byte)10);
            }
            else if (doornum >= 7 && doornum <= 10)
            {
                return FourGDoors.Contains((byte)(doornum+4));
            }
            else if (doornum == 11)
            {
                return FourGDoors.Contains((byte)15);
            }
            else if ((doornum >= 1) && (doornum <= 4))
            {
                return FourGDoors.Contains((byte)(doornum * 2)) || FourGDoors.Contains((byte)(doornum * 2 + 1));
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Must follow any change to the reader bytes; fillDoor and updateReader both call it.
        /// </summary>
        private void refreshFourGDoors()
        {
            FourGDoors[0] = r1;
            FourGDoors[1] = r2;
            FourGDoors[2] = r3;
            FourGDoors[3] = r4;
            FourGDoors[4] = r5;
            FourGDoors[5] = f1;
            FourGDoors[6] = f2;
            FourGDoors[7] = f3;
            FourGDoors[8] = f4;
            FourGDoors[9] = f5;
            FourGDoors[10] = ic1;
            FourGDoors[11] = ic2;
            FourGDoors[12] = ic3;
            FourGDoors[13] = ic4;
            FourGDoors[14] = ic5;
        }

        /// <summary>
        /// 四代门禁中所有的门编号
        /// </summary>
        public byte[] FourGDoors { get; private set; }

        public byte ic1
        {
            get;
            protected set;
        }

        public byte ic2
        {
            get;
            protected set;
        }

        public byte ic3
        {
            get;
            protected set;
        }

        public byte ic4
        {
            get;
            protected set;
        }

        public byte ic5
        {
            get;
            protected set;
        }

        /// <summary>
        /// 第一个继电器
        /// </summary>
        public byte jlm1 { get; protected set; }

        /// <summary>
        /// 第二个继电器
        /// </summary>
        public byte jlm2 { get; protected set; }

        /// <summary>
        /// 第三个继电器
        /// </summary>
        public byte jlm3 { get; protected set; }

        /// <summary>
        /// 第四个继电器
        /// </summary>
        public byte jlm4 { get; protected set; }

        /// <summary>
        /// 判断是否可用
        /// </summary>
        /// <param name="tunnel"></param>
        /// <returns></returns>
        public bool jlmEnable(int tunnel)
        {
            //继电器1
            if (tunnel == 1)
            {
                // A relay is enabled when its value is nonzero; tunnels outside 1..4 return false.
                return jlm1 > 0;
            }
            else if (tunnel == 2)
            {
                return jlm2 > 0;
            }
            else if(tunnel == 3)
            {
                return jlm3 > 0;
            }
            else if (tunnel == 4)
            {
                return jlm4 > 0;
            }
            return false;
        }

        public bool haveDoors(byte serverTunnel)
        {
             // FourGDoors stays null until fillDoor has run.
             return FourGDoors.Contains(serverTunnel);
        }

        public override byte toDeviceTunnel(byte serverTunnel)
        {
            // Maps server tunnel 1..15 to a device channel: 1 to 5, 10 to 6, 15 to 11, 11..14
            // minus 4, and the rest halved, so 2 and 3 both give 1 and 9 gives 4. 0 and 16 up give
            // 0.
            byte di = 0;
            if (serverTunnel > 0 && serverTunnel < 16)
            {
                if (serverTunnel == 1)
                {
                    di = 5;
                }
                else if (serverTunnel == 10)
                {
                    di = 6;
                }
                else if (serverTunnel == 15)
                {
                    di = 11;
                }
                else if ((serverTunnel >= 11) && (serverTunnel < 15))
                {
                    di = (byte)(serverTunnel - 4);
                }
                else
                {
                    di = (byte)(serverTunnel / 2);
                }
            }
            return di;
        }

        /// <summary>
        /// doors needs five entries for reader types and four for JLM. Reader types rebuild
        /// FourGDoors; JLM only sets relays. dc is replaced for every type, even one no case
        /// matches.
        /// </summary>
        public void updateReader(byte[] doors, byte dc, TunnelType type)
        {
            switch (type)
            {
                case TunnelType.FingerTunnel:
                    f1 = doors[0];
                    f2 = doors[1];
                    f3 = doors[2];
                    f4 = doors[3];
                    f5 = doors[4];
                    refreshFourGDoors();
                    break;
                case TunnelType.IDTunnel:
                    r1 = doors[0];
                    r2 = doors[1];
                    r3 = doors[2];
                    r4 = doors[3];
                    r5 = doors[4];
                    refreshFourGDoors();
                    break;
                case TunnelType.ICTunnel:
                    ic1 = doors[0];
                    ic2 = doors[1];
                    ic3 = doors[2];
                    ic4 = doors[3];
                    ic5 = doors[4];
                    refreshFourGDoors();
                    break;
                case TunnelType.JLM:
                    jlm1 = doors[0];
                    jlm2 = doors[1];
                    jlm3 = doors[2];
                    jlm4 = doors[3];
                    break;
            }
            this.dc = dc;
        }

        /// <summary>
        /// Gives the column prefix fillDoor reads for a type (f for f1..f5); any type without its
        /// own case maps to ic.
        /// </summary>
        public string getTunnelDBLetter(TunnelType type)
        {
            switch (type)
            {
                case TunnelType.FingerTunnel:
                    return "f";
                case TunnelType.IDTunnel:
                    return "r";
                case TunnelType.JLM:
                    return "jlm";
                default:
                    return "ic";
            }
        }

        /// <summary>
        /// 取指纹数据类型。设备注册了多个设备，有的门使用的是7级指纹，有的是6级指纹
        /// </summary>
        /// <param name="tunnel"></param>
        /// <returns></returns>
        public override int getFingerDataType(int tunnel)
        {
            // Reads column fi{tunnel} (fi3 for tunnel 3) of this device's access_dev row.
            var dt = DataBaseRequestHandleCenter.Instance.localRequestDataTable(string.Format("select fi{0} from access_dev where di={1}", tunnel, di), null);
            if (dt != null && dt.Rows.Count > 0 && (dt.Rows[0][0] != null) && (!string.IsNullOrWhiteSpace(dt.Rows[0][0].ToString())))
            {
                // int.Parse throws on non-numeric text; a missing row or blank value falls through
                // to the base result.
                var x = int.Parse(dt.Rows[0][0].ToString());
                //如果当前门的数据类型是6级的就返回1，否则返回基类值
                if (x == 6)
                {
                    return 1;
                }
            }
            return base.getFingerDataType(tunnel);
        }

        public override int getDoorNum(int tunnel)
        {
            // Tunnel t gives the same byte as FourGDoors[t - 1] (tunnel 6 gives f1); tunnels
            // outside 1..15 give 0.
            var doorNum = 0;
            switch (tunnel)
            {
                case 1:
                    doorNum = r1;
                    break;
                case 2:
                    doorNum = r2;
                    break;
                case 3:
                    doorNum = r3;
                    break;
                case 4:
                    doorNum = r4;
                    break;
                case 5:
                    doorNum = r5;
                    break;
                case 6:
                    doorNum = f1;
                    break;
                case 7:
                    doorNum = f2;
                    break;
                case 8:
                    doorNum = f3;
                    break;
                case 9:
                    doorNum = f4;
                    break;
                case 10:
                    doorNum = f5;
                    break;
                case 11:
                    doorNum = ic1;
                    break;
                case 12:
                    doorNum = ic2;
                    break;
                case 13:
                    doorNum = ic3;
                    break;
                case 14:
                    doorNum = ic4;
                    break;
                case 15:
                    doorNum = ic5;
                    break;
            }
            return doorNum;
        }
    }
}
