/*
 * Defines requests for XinChen cabin devices that call ImportXinChenDll directly instead of
 * encoding a buffer. startHandleLocalReuest opens a connection to the device's IP on the
 * configured client port and runs the subclass's HandleLocalRequest with the handle in socketNum.
 * It closes the connection once that returns. Subclasses unlock, lock, reset, set the clock, read
 * status, or read and clear the event log. The status and event reads leave their result in
 * message.
 */
using System;
using System.Collections.Generic;
using SysaniaCommon;
using ZenteRia.Model.Event;
using NormeTec;
using System.Threading;
using MidaNo.Message;
using MidaNo.XinChen;
using ZenteRia.Model.Message;

namespace MidaNo.Request
{
    public abstract class XinChenRequest : RequestBase
    {
        public XinChenRequest(XinChenCabinDevice device)
            : base(device)
        {
        }

        /// <summary>
        /// Set only by the status and event requests below, and only when their read succeeds.
        /// </summary>
        public OutPutMessageBase message
        {
            get;
            protected set;
        }

        /// <summary>
        /// Holds the handle opened by startHandleLocalReuest and is meaningful only while
        /// HandleLocalRequest runs.
        /// </summary>
        protected int socketNum { get; private set; }

        public bool startHandleLocalReuest()
        {
            // A negative handle means the connection failed, and HandleLocalRequest is then
            // skipped.
            socketNum = ImportXinChenDll.OpenDevice(XinChenDevice.ip, SysaniaServerInfo.XinChenDeviceClientPort);
            if (socketNum < 0)
            {
                return false;
            }
            bool ret = HandleLocalRequest();
            // Runs whatever HandleLocalRequest returned, but is skipped if it throws.
            ImportXinChenDll.CloseDevice(socketNum);
            return ret;
        }

        abstract protected bool HandleLocalRequest();

        protected XinChenCabinDevice XinChenDevice
        {
            get
            {
                return controller as XinChenCabinDevice;
            }
        }
    }

    /// <summary>
    /// 解锁
    /// </summary>
    public class XinChenUnlockRequest : XinChenRequest
    {
        public XinChenUnlockRequest(XinChenCabinDevice device)
            : base(device)
        {
        }

        protected override bool HandleLocalRequest()
        {
            // The third argument is fixed at 1. Any nonzero native result counts as failure, as in
            // the lock, reset and time requests.
            if (ImportXinChenDll.RemoteOpenDoor(socketNum, XinChenDevice.NumInt, 1) != 0)
            {
                return false;
            }
            return true;
        }
    }

    /// <summary>
    /// 关闭锁
    /// </summary>
    public class XinChenCloseRequest : XinChenRequest
    {
        public XinChenCloseRequest(XinChenCabinDevice device)
            : base(device)
        {
        }

        protected override bool HandleLocalRequest()
        {
            if (ImportXinChenDll.RemoteCloseDoor(socketNum, XinChenDevice.NumInt, 1) != 0)
            {
                return false;
            }
            return true;
        }
    }

    /// <summary>
    /// 锁门复位
    /// </summary>
    public class XinChenResetRequest : XinChenRequest
    {
        public XinChenResetRequest(XinChenCabinDevice device)
            : base(device)
        {
        }

        protected override bool HandleLocalRequest()
        {
            if (ImportXinChenDll.ResetDoor(socketNum, XinChenDevice.NumInt) != 0)
            {
                return false;
            }
            return true;
        }
    }

    /// <summary>
    /// 同步时间
    /// </summary>
    public class XinChenSyncTimeRequest : XinChenRequest
    {
        public XinChenSyncTimeRequest(XinChenCabinDevice device)
            : base(device)
        {
        }

        protected override bool HandleLocalRequest()
        {
            DateTime dt = DateTime.Now;
            // DayOfWeek counts Sunday as 0, so the device receives 1 for Sunday through 7 for
            // Saturday.
            if (ImportXinChenDll.SetTime(socketNum, XinChenDevice.NumInt, dt.Year, dt.Month, dt.Day, dt.Hour, dt.Minute, dt.Second, (int)dt.DayOfWeek + 1) != 0)
            {
                return false;
            }
            return true;
        }
    }

    /// <summary>
    /// 获取状态
    /// </summary>
    public class XinChenGetStatusRequest : XinChenRequest
    {
        public XinChenGetStatusRequest(XinChenCabinDevice device)
            : base(device)
        {
        }

        private bool getStatus(ref ImportXinChenDll.INFO evt)
        {
            bool ret = false;
            if (ImportXinChenDll.GetTerminalInfo(socketNum, XinChenDevice.NumInt, ref evt) == 0)
            {
                ret = true;
            }
            return ret;
        }

        /// <summary>
        /// Status counts as read only if the device's DateTime text also parses. Otherwise false is
        /// returned and message stays unset.
        /// </summary>
        protected override bool HandleLocalRequest()
        {
            ImportXinChenDll.INFO info = new ImportXinChenDll.INFO();
            bool ret = getStatus(ref info);
            if (ret)
            {
                try
                {
                    DateTime.Parse(info.DateTime);
                }
                catch
                {
                    return false;
                }
                message = new OutPutXinChenStatusMessage(XinChenDevice.di);
                message.fillData(info);
            }
            return ret;
        }
    }

    //事件请求
    public class XinChenGetEventListRequest : XinChenRequest
    {
        public XinChenGetEventListRequest(XinChenCabinDevice device)
            : base(device)
        {
        }

        private bool getEvent(int socket, int num, ref ImportXinChenDll.TRADE evt)
        {
            bool ret = false;
            if (ImportXinChenDll.GetLS(socket, XinChenDevice.NumInt, num, ref evt) == 0)
            {
                ret = true;
            }
            return ret;
        }

        /// <summary>
        /// 处理本地请求
        /// </summary>
        protected override bool HandleLocalRequest()
        {
            int count = 0;
            // Here only a negative result is failure, while the other calls require exactly 0.
            if (ImportXinChenDll.GetRecordNum(socketNum, XinChenDevice.NumInt, ref count) < 0)
            {
                return false;
            }
            //处理事件
            List<string> listCmd = new List<string>();
            List<ReportEventInfo> sendEventList = new List<ReportEventInfo>();
            if (count > 0)
            {
                for (int i = 0; i < count; ++i)
                {
                    ImportXinChenDll.TRADE evt = new ImportXinChenDll.TRADE();
                    // Records are fetched by 1-based index. A record that fails to read is skipped
                    // instead of ending the loop.
                    if (getEvent(socketNum, i + 1, ref evt))
                    {
                        DEVICE_EVENT reportEvent = new DEVICE_EVENT();
                        try
                        {
                            // The yyyyMMddHHmmss digits are parsed as hexadecimal, so the value
                            // shows the same decimal digits when printed in hex. Unparsable date
                            // or time text falls back to the digits of DateTime.MinValue.
                            reportEvent.EventTime = Convert.ToInt64(DateTime.Parse(evt.TrDate + " " + evt.TrTime).ToString("yyyyMMddHHmmss"), 16);
                        }
                        catch
                        {
                            var defaultTime = DateTime.MinValue;
                            reportEvent.EventTime = Convert.ToInt64(defaultTime.ToString("yyyyMMddHHmmss"), 16);
                        }

                        // Device status codes are offset by 8192 before the factory lookup, and a
                        // null result is dropped.
                        var sendEvent = ReportInfoFactory.Instance.generateEvent(XinChenDevice, reportEvent, evt.Status + 8192);
                        if (sendEvent != null)
                        {
                            listCmd.Add(sendEvent.eventGenerateCommand());
                            sendEventList.Add(sendEvent);
                        }
                    }
                }
                //保存事件
                if (sendEventList.Count > 0)
                {
                    // Database insertion of the generated commands runs on the thread pool, so
                    // this method returns without waiting for it.
                    ThreadPool.QueueUserWorkItem(new WaitCallback(DataBaseRequestHandleCenter.Instance.localInsertDataBase), listCmd);
                }
                //返回客户端消息
                if (count > 0)
                {
                    // count is already known to be positive here, so message is set even when
                    // every record failed to read, and then carries an empty list.
                    message = new OutputXinChenEventMessage(XinChenDevice.di);
                    message.fillData(sendEventList);
                }
                // Clearing the log is tried up to five times and stops at the first non-negative
                // result. The method returns true whether or not clearing succeeded.
                for (int i = 0; i < 5; i++)
                {
                    if (ImportXinChenDll.DeleteAllLS(socketNum, XinChenDevice.NumInt) >= 0)
                    {
                        break;
                    }
                }
            }
            return true;
        }
    }
}
