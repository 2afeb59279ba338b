/*
 * Bridges the native cabin SDK to the application's event system through a singleton. init stores
 * doCallback once, then on a background task loads every dt=17 device into devDic, registers each
 * with HYCM_AddCabin, and only after that calls HYCM_Start with the callback. Each SDK message
 * runs through doCallback under one lock. There it is decoded into a DEVICE_EVENT, turned into
 * report events by ReportInfoFactory, published, and its non-status events are inserted into the
 * local database. devDic (keyed by lowercase devNo) and the reused cmds list are shared state
 * guarded by that lock.
 */
using SysaniaCommon;
using SysaniaCommon.Events;
using ZenteRia.Model.Event;
using ZenteRia.Events;
using NormeTec;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;

namespace MidaNo.HY
{
    public class HYManagement
    {
        public static readonly HYManagement Instance = new HYManagement();
        private HYManagement() { }

        /// <summary>
        /// Holding the delegate in a field keeps it reachable while native code calls it. Its null
        /// check also makes init start the SDK only once.
        /// </summary>
        FCMMessCallback callback;

        /// <summary>
        /// Keys are devNo lowercased, so every lookup must lowercase the incoming DUID first.
        /// </summary>
        Dictionary<string, HYCabin> devDic = new Dictionary<string, HYCabin>();

        DataBaseRequestHandleCenter db = DataBaseRequestHandleCenter.Instance;

        /// <summary>
        /// A single list reused by every reportEvent call; it is cleared before each fill.
        /// </summary>
        List<string> cmds = new List<string>();

        public bool init()
        {
            // Later calls skip all setup. Every call returns true at once, before the background
            // task has loaded devices or started the SDK.
            if (callback == null)
            {
                callback = doCallback;

                Task.Factory.StartNew(() =>
                {
                    loadAllDevice();

                    foreach (var v in devDic.Values)
                    {
                        AC_DEV_INFO info = new AC_DEV_INFO();
                        info.IPAddr = v.ip;
                        info.DUID = v.devNo;
                        HYSDK.HYCM_AddCabin(ref info);
                    }

                    // Both ports from Config are narrowed to ushort; the trailing 0 is the lUser
                    // value passed to the SDK.
                    HYSDK.HYCM_Start((ushort)Config.Instance.port1, (ushort)Config.Instance.port2, callback, 0);
                });
            }
            return true;
        }

        private void loadAllDevice()
        {
            // Reloads from scratch. Dictionary.Add throws if two rows share a devNo that differs
            // only in case. The cast throws if the factory returns a device that is not an
            // HYCabin.
            devDic.Clear();
            System.Data.DataTable dt = db.localRequestDataTable("select * from device where dt=17", null);
            foreach (System.Data.DataRow row in dt.Rows)
            {
                HYCabin dev = (HYCabin)MidaNo.DeviceFactory.CreateDeviceBase(row);

                devDic.Add(dev.devNo.ToLower(), dev);
            }
        }

        /// <summary>
        /// Turns a bare event id (online/offline) into report events for a known device. A null
        /// result from the factory means nothing is reported.
        /// </summary>
        private void generateEvent(string uid, byte eventId)
        {
            if (devDic.ContainsKey(uid.ToLower()))
            {
                var v = ReportInfoFactory.Instance.generateEvent(devDic[uid], eventId);
                if (v != null)
                {
                    reportEvent(v);
                }
            }
        }

        /// <summary>
        /// Subscribers receive the whole list, status events included, but only non-status events
        /// are turned into SQL commands and stored.
        /// </summary>
        private void reportEvent(List<ReportEventInfo> list)
        {
            EventAggregator.Instance.GetEvent<GenerateEvent>().Publish(list);
            cmds.Clear();

            foreach (var rpt in list)
            {
                if (!(rpt.sysaniaEvent is SysaniaStatusEvent))
                {
                    cmds.Add(rpt.eventGenerateCommand());
                }
            }

            if (cmds.Count > 0)
            {
                db.localInsertDataBase(cmds);
            }
        }

        /// <summary>
        /// Callers pass an already lowercased uid, which matches the devDic keys.
        /// </summary>
        private void generateEvent(string uid, DEVICE_EVENT evt)
        {
            if (devDic.ContainsKey(uid))
            {
                var v = ReportInfoFactory.Instance.CreateReportEvent(devDic[uid.ToLower()], evt);
                if(v!=null)
                {
                    reportEvent(v);
                }
            }
        }

        /// <summary>
        /// Serializes every doCallback, so devDic reads, cmds reuse and the nested getStatus
        /// polling never interleave.
        /// </summary>
        object _lck=new object();

        private void doCallback(string DUID, int Type, IntPtr Param, int Size, int lUser)
        {
            lock(_lck)
            {
                MESS_TYPE messageType = (MESS_TYPE)Type;

                SysaniaCommon.Logger.Debug(messageType);

                switch (messageType)
                {
                    case MESS_TYPE.ONLINE_STATUS:
                        // The ONLINE_STATUS payload is a single int. 1 means online; any other
                        // value is treated as offline.
                        int c = (int)Marshal.PtrToStructure(Param, typeof(int));
                        devciceOnOff(DUID, c == 1);
                        break;

                    case MESS_TYPE.DEV_STATUS:
                        AC_DEV_STATUS tstatus = (AC_DEV_STATUS)Marshal.PtrToStructure(Param, typeof(AC_DEV_STATUS));
                        DEVICE_EVENT tstevt = new DEVICE_EVENT();
                        devStatus(ref tstevt, tstatus);
                        tstevt.EventType = (byte)EVENT_TYPE.DEV_TYPE_DEV_STATUS;
                        generateEvent(DUID.ToLower(), tstevt);
                        break;


                    // Alarms and history events share one path: the record's time and header are
                    // converted, and the event is reported only if a type was assigned.
                    case MESS_TYPE.DEV_ALARM:
                    case MESS_TYPE.DEV_EVENT:

                        AC_HISTORY_REC evt = (AC_HISTORY_REC)Marshal.PtrToStructure(Param, typeof(AC_HISTORY_REC));

                        DEVICE_EVENT devEvent = new DEVICE_EVENT();
                        devEvent.withNoStatus();

                        evtTime(ref devEvent, evt.DateTime);

                        evtEventId(ref devEvent, evt, DUID.ToLower());

                        // If evtEventId assigned no type, no event is reported from here. For
                        // ResType 48 to 50 it only triggers a status poll.
                        if (devEvent.EventType > 0)
                        {

                            generateEvent(DUID.ToLower(), devEvent);
                        }
                        break;
                }
            }



        }


        private void devciceOnOff(string uid, bool online)
        {
            uid = uid.ToLower();
            if (devDic.ContainsKey(uid))
            {
                // Persists the online flag (1 or 0) on the device row before the online/offline
                // event is published.
                db.localRequestOk(string.Format("update device set onl={1} where di={0}", devDic[uid].di, online ? 1 : 0), null);

                generateEvent(uid, (byte)(online ? EVENT_TYPE.DEV_TYPE_ONLINE : EVENT_TYPE.DEV_TYPE_OFFLINE));

                if (online)
                {
                    // Builds the clock-sync payload of seven bytes: year minus 2000, month, day,
                    // hour, minute, second, and day of week (Sunday is 0). It is sent only when
                    // the device comes online.
                    byte[] time = new byte[] { (byte)(DateTime.Now.Year - 2000), (byte)DateTime.Now.Month, (byte)DateTime.Now.Day, (byte)DateTime.Now.Hour, (byte)DateTime.Now.Minute, (byte)DateTime.Now.Second, (byte)DateTime.Now.DayOfWeek };

                    HYSDK.HYCM_SetParam(ref devDic[uid].info, (int)HY_TYPE.HY_TIME_SYNC, time, time.Length);
                }
            }
        }
        private void evtTime(ref DEVICE_EVENT evt, byte[] time)
        {
            // Each field is printed as zero-padded decimal digits and the 14-digit string is
            // parsed as hexadecimal, so every decimal digit lands in its own nibble. For example,
            // seconds 59 becomes the nibbles 0x59. The year byte is offset by 2000 first.
            evt.EventTime = Convert.ToInt64((time[0] + 2000).ToString() + time[1].ToString().PadLeft(2, '0') + time[2].ToString().PadLeft(2, '0') + time[3].ToString().PadLeft(2, '0') + time[4].ToString().PadLeft(2, '0') + time[5].ToString().PadLeft(2, '0'), 16);
        }
        private void devStatus(ref DEVICE_EVENT evt, AC_DEV_STATUS status)
        {
            evt.withNoStatus();

            evt.DInput = 0;
            evt.DOutput = 0;
            evt.LockS = 0;

            // Status events carry the current local time in the same digit-per-nibble encoding
            // that evtTime uses.
            evt.EventTime = Convert.ToInt64(DateTime.Now.ToString("yyyyMMddHHmmss"), 16);
            if (status.InfraredOne == 1 || status.InfraredTwo == 1 || status.InfraredThr == 1)
            {
                evt.DInput |= 0x0001;
            }
            // RenStatFlag overrides the infrared bit. DInput ends with 0x0002 and without 0x0001
            // even when a sensor also reported 1.
            if (status.RenStatFlag == 1)
            {
                evt.DInput |= 0x0002;
                evt.DInput &= ~0x0001;
            }


            // Bits 0x0040 and 0x0010 are set on every status event. Work mode 1 or 3 adds 0x0020,
            // so LockS is 0x70 for mode 3 and 0x50 for mode 2.
            evt.LockS |= 0x0040;

            if (status.DEVWorkMode == 1 || status.DEVWorkMode == 3)
            {
                evt.LockS |= 0x0020;
            }

            evt.LockS |= 0x0010;

            // A zero reading from either lock field sets the 0x0020 input bit; a zero from either
            // hand/auto lock state sets 0x0010.
            if (status.EleLock == 0 || status.EleLockCheck == 0)
            {
                evt.DInput |= 0x0020;
            }
            if (status.HandLockState == 0 || status.AutoLockState == 0)
            {
                evt.DInput |= 0x0010;
            }

            // Each zero field sets its own DOutput bit: fan 0x1, inside light 0x2, AD light 0x4.
            // All three at zero gives DOutput = 7.
            if (status.EleFan == 0)
            {
                evt.DOutput |= (int)0x0001;
            }
            if (status.InsideLight == 0)
            {
                evt.DOutput |= (int)0x0002;
            }
            if (status.ADLight == 0)
            {
                evt.DOutput |= (int)0x0004;
            }
        }

        /// <summary>
        /// Polls a device's status synchronously and reports it as a status event, like a
        /// DEV_STATUS message. duid must already be lowercase. A nonzero return from HYCM_GetParam
        /// skips the report.
        /// </summary>
        private void getStatus(string duid)
        {
            if (devDic.ContainsKey(duid))
            {
                AC_DEV_INFO info = new AC_DEV_INFO();
                info.IPAddr = devDic[duid].ip;
                info.DUID = duid;
                byte[] data = new byte[1024];
                int size = data.Length;
                if (HYSDK.HYCM_GetParam(ref info, (int)HY_TYPE.HY_GET_DEV_STAT, data, ref size) == 0)
                {
                    // Only the first sizeof(AC_DEV_STATUS) bytes of the reply are copied to
                    // unmanaged memory for marshalling. Marshal.Copy throws if that size exceeds
                    // the 1024-byte buffer.
                    int tsize = Marshal.SizeOf(typeof(AC_DEV_STATUS));
                    IntPtr buffer = Marshal.AllocHGlobal(tsize);

                    try
                    {
                        Marshal.Copy(data, 0, buffer, tsize); //将数据封送到分配的内存中
                        AC_DEV_STATUS status = (AC_DEV_STATUS)Marshal.PtrToStructure(buffer, typeof(AC_DEV_STATUS));

                        DEVICE_EVENT tstevt = new DEVICE_EVENT();
                        devStatus(ref tstevt, status);
                        tstevt.EventType = (byte)EVENT_TYPE.DEV_TYPE_DEV_STATUS;
                        generateEvent(duid, tstevt);
                    }
                    finally
                    {
                        // The unmanaged block is freed even if marshalling or event generation
                        // throws.
                        Marshal.FreeHGlobal(buffer); //释放缓冲区
                    }
                }
            }
        }

        private void evtEventId(ref DEVICE_EVENT sysaniaEvt, AC_HISTORY_REC evt, string duid)
        {
            SysaniaCommon.Logger.Debug(evt);
            // Maps header (ResType, ResEventID) pairs onto numeric event types. Unmatched pairs
            // leave EventType as it was. Several pairs share a result; for example, ResType 26
            // with id 2 or 4 both give 4.
            switch (evt.Header.ResType)
            {
                case 1:
                    switch (evt.Header.ResEventID)
                    {
                        case 8:
                            sysaniaEvt.EventType = 34;
                            break;
                        case 9:
                            sysaniaEvt.EventType = 33;
                            break;
                        case 17:
                            sysaniaEvt.EventType = 80;
                            break;
                        case 20:
                            sysaniaEvt.EventType = 18;
                            break;
                        case 23:
                            sysaniaEvt.EventType = 1;
                            // getStatus runs inside the callback lock before this method returns,
                            // so the polled status event is published before the triggering event
                            // itself.
                            getStatus(duid);
                            break;
                        case 24:
                            sysaniaEvt.EventType = 3;
                            getStatus(duid);
                            break;
                    }
                    break;
                case 8:
                    switch (evt.Header.ResEventID)
                    {
                        case 1:
                            sysaniaEvt.EventType = 1;
                            break;
                        case 2:
                            sysaniaEvt.EventType = 3;
                            break;
                    }
                    break;
                case 26:
                    switch (evt.Header.ResEventID)
                    {
                        case 1:
                            sysaniaEvt.EventType = 32;
                            break;
                        case 2:
                            sysaniaEvt.EventType = 4;
                            break;
                        case 3:
                            sysaniaEvt.EventType = 6;
                            break;
                        case 4:
                            sysaniaEvt.EventType = 4;
                            break;
                    }
                    break;
                // ResType 48, 49 and 50 only refresh status and assign no event type.
                case 48:
                case 49:
                case 50:
                    getStatus(duid);
                    break;
                case 51:
                    switch (evt.Header.ResEventID)
                    {
                        case 1:
                            sysaniaEvt.EventType = 17;
                            break;
                        case 2:
                            sysaniaEvt.EventType = 16;
                            break;
                        case 3:
                            sysaniaEvt.EventType = 18;
                            break;
                    }
                    break;
            }
        }
    }
}
