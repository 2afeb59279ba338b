/*
 * Turns device reports and server-side happenings into ReportEventInfo objects. loadEventList
 * fills a cache of the ED table, and until it runs every event gets a fallback definition. The
 * public methods set up a DEVICE_EVENT and an event number, then call create. create picks the
 * definition, chooses the SysaniaEvent kind from the status flag and level, and for new records
 * draws a record number from generator GEN_EVENT and looks up the employee by card.
 * getEventInfoFromDataBase rebuilds an event from a stored row and keeps its record number.
 */
namespace ZenteRia.Model.Event
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using MidaNo;
    using NormeTec;
    using SysaniaCommon;
    using ZenteRia.NewAccess.Model;

    /// <summary>
    /// 生成上报事件：事件号、事件定义（表 ED：名称、级别、联动摄像头）、人员与记录号。
    /// 事件号：老门禁 0x1000+设备事件号（特殊事件 0x1100+），其他设备为设备事件号；
    /// 新门禁验证事件 0xA100+，锁具状态 0xB100+。
    /// </summary>
    public class ReportInfoFactory
    {
        public static readonly ReportInfoFactory Instance = new ReportInfoFactory();

        private ReportInfoFactory() { }

        private class EventDefine
        {
            public string name;
            public EventLevel level;
            public bool reportCamera;
        }

        /// <summary>
        /// Replaced as a whole by loadEventList, so a lookup sees either the old set or the new
        /// one, never a half-filled one.
        /// </summary>
        private Dictionary<int, EventDefine> eventList = new Dictionary<int, EventDefine>();
        private readonly DataBaseRequestHandleCenter db = DataBaseRequestHandleCenter.Instance;

        /// <summary>
        /// The two heads are added to access-device event numbers. DuressAlarm is both an event
        /// number and, when ED lacks it, the reason for emergency level.
        /// </summary>
        private const int AccessEventHead = 0x1000, SpecialEventHead = 0x1100, DuressAlarm = 0xB225;

        /// <summary>
        /// 读入事件定义表 ED
        /// </summary>
        public void loadEventList()
        {
            var list = new Dictionary<int, EventDefine>();
            DataTable dt = db.localRequestDataTable("select * from ED");
            // A null result leaves an empty cache, so every event falls back to its enum name.
            if (dt != null)
            {
                foreach (DataRow row in dt.Rows)
                {
                    // A later row with the same et replaces the earlier one, and rc counts only
                    // when it is exactly "1". A value that fails to parse throws before the cache
                    // is replaced.
                    list[int.Parse(row["et"].ToString())] = new EventDefine
                    {
                        name = row["ed"].ToString(),
                        level = (EventLevel)int.Parse(row["ek"].ToString()),
                        reportCamera = row["rc"].ToString() == "1",
                    };
                }
            }
            eventList = list;
        }

        #region 服务器生成的事件
        public ReportEventInfo generateEvent(DeviceBase device, GenerateEventType type, short er)
        {
            return generateEvent(device, type, er, 0);
        }

        public ReportEventInfo generateEvent(DeviceBase device, GenerateEventType type, short er, long cardNum)
        {
            DEVICE_EVENT evt = newEvent();
            evt.Owner = er;
            // A negative card becomes 0, which skips the employee lookup in create.
            evt.CardNum = cardNum < 0 ? 0 : cardNum;
            return create(device, evt, (int)type, false);
        }

        public ReportEventInfo generateEvent(DeviceBase device, DEVICE_EVENT evt, GenerateEventType type)
        {
            return create(device, evt, (int)type, false);
        }

        public ReportEventInfo generateEvent(DeviceBase device, DEVICE_EVENT evt, int evtType)
        {
            return create(device, evt, evtType, false);
        }

        /// <summary>
        /// 机芯柜的上线、下线、状态事件
        /// </summary>
        public List<ReportEventInfo> generateEvent(DeviceBase device, byte eventId)
        {
            DEVICE_EVENT evt = newEvent();
            evt.EventType = eventId;
            // The raw id is the event number, and only DEV_STATUS is treated as a status event.
            return new List<ReportEventInfo> { create(device, evt, eventId, eventId == (byte)MidaNo.HY.EVENT_TYPE.DEV_TYPE_DEV_STATUS) };
        }

        public List<ReportEventInfo> generateOnOffLineEvent(DeviceBase device, bool online)
        {
            DEVICE_EVENT evt = newEvent();
            evt.EventType = (int)(online ? GenerateEventType.OnLine : GenerateEventType.Offline);
            return new List<ReportEventInfo> { create(device, evt, evt.EventType, false) };
        }
        #endregion

        /// <summary>
        /// 设备上传的事件
        /// </summary>
        public List<ReportEventInfo> CreateReportEvent(DeviceBase device, DEVICE_EVENT evt, bool special = false)
        {
            int evtType = evt.EventType;
            // Example: access-device event 5 becomes 0x1005, or 0x1105 when special; other devices
            // keep 5.
            if (device is AccessDevice)
                evtType += special ? SpecialEventHead : AccessEventHead;
            // Status events get no record number in create.
            bool status = evt.Package == (byte)EventPackageType.CurrentStatus || evt.EventType == (int)MidaNo.HY.EVENT_TYPE.DEV_TYPE_DEV_STATUS;
            return new List<ReportEventInfo> { create(device, evt, evtType, status) };
        }

        /// <summary>
        /// 确认事件表中的一行（CONFIRMEVENT 连 device.dt）
        /// </summary>
        public ReportEventInfo getEventInfoFromDataBase(DataRow row, bool confirm)
        {
            DataTable dt = db.localRequestDataTable("SELECT * from device left join CABIN_DEV on DEVICE.DI=CABIN_DEV.di left join ACCESS_DEV on ACCESS_DEV.DI=DEVICE.DI where device.di=@di",
                new Dictionary<string, object> { { "di", int.Parse(row["di"].ToString()) } });
            // The device must match exactly one row, else null is returned.
            if (dt == null || dt.Rows.Count != 1)
                return null;
            DEVICE_EVENT evt = new DEVICE_EVENT();
            // etm holds the digits as hex text, the inverse of ReportEventInfo.eventTime.
            evt.EventTime = Convert.ToInt64(row["etm"].ToString(), 16);
            evt.Owner = short.Parse(row["er"].ToString());
            evt.LockA = short.Parse(row["sa"].ToString());
            evt.LockB = short.Parse(row["sb"].ToString());
            evt.LockC = short.Parse(row["sc"].ToString());
            evt.LockD = short.Parse(row["sd"].ToString());
            evt.LockS = short.Parse(row["sr"].ToString());
            evt.DInput = short.Parse(row["ei"].ToString());
            evt.DOutput = short.Parse(row["eo"].ToString());
            evt.CardNum = long.Parse(row["ec"].ToString());
            int evtType = int.Parse(row["et"].ToString());
            evt.EventType = evtType;
            // newRecord false means no new record number and no employee lookup; vi is taken from
            // the row instead.
            var info = create(DeviceFactory.CreateDeviceBase(dt.Rows[0]), evt, evtType, false, false);
            info.vi = long.Parse(row["vi"].ToString());
            // Replaces the device name that create put in the detail with the stored text.
            info.sysaniaEvent.eventDeatil = row["ee"].ToString();
            if (confirm)
                info.sysaniaEvent.bConfirmed = byte.Parse(row["cf"].ToString());
            return info;
        }

        #region 新门禁
        /// <summary>
        /// 32 字节事件记录：标志、设备号(4)、时间(年月日时分秒)、事件号、人员号(8)、状态
        /// </summary>
        public List<ReportEventInfo> generateEventByEventBytes(DeviceBase device, byte[] bytes, int tunnelIndex)
        {
            DEVICE_EVENT evt = newEvent();
            // The year is 2000 plus byte 5, and each field is padded decimal. The digit string is
            // then read as hex, the same form that eventTime turns back into a decimal number.
            evt.EventTime = Convert.ToInt64(string.Format("{0:D4}{1:D2}{2:D2}{3:D2}{4:D2}{5:D2}", 2000 + bytes[5], bytes[6], bytes[7], bytes[8], bytes[9], bytes[10]), 16);
            evt.EventType = (int)SysaniaEventTypeHeadCustom.newAccess_verify_EventTypeHeadCustom + bytes[11];
            // Reads eight bytes from offset 12 in the machine's byte order; the array must hold at
            // least 20 bytes, else this throws.
            evt.CardNum = (long)BitConverter.ToUInt64(bytes, 12);
            // The tunnel index doubles as the owner (er) written with the event.
            evt.Owner = (short)tunnelIndex;
            var info = create(device, evt, evt.EventType, false);
            info.tunnelIndex = (byte)tunnelIndex;
            return new List<ReportEventInfo> { info };
        }

        /// <summary>
        /// 心跳中某门的锁具状态；0 与 0x0F（无效锁具）不生成事件
        /// </summary>
        public ReportEventInfo generateEventByLinkData(DeviceBase device, byte state, int door)
        {
            // Example: state 3 gives newAccess_sys_locke_EventTypeHeadCustom plus 3, with the door
            // as owner; as a status event it gets no record number.
            if (state == 0 || state == 0x0F)
                return null;
            DEVICE_EVENT evt = newEvent();
            evt.EventType = (int)SysaniaEventTypeHeadCustom.newAccess_sys_locke_EventTypeHeadCustom + state;
            evt.Owner = (short)door;
            return create(device, evt, evt.EventType, true);
        }

        public ReportEventInfo generateEventByDuressAlarmBytes(DeviceBase device, byte[] bytes)
        {
            DEVICE_EVENT evt = newEvent();
            // The bytes are not read; the event carries only the current time and the device.
            evt.EventType = DuressAlarm;
            return create(device, evt, DuressAlarm, false);
        }
        #endregion

        /// <summary>
        /// 不带状态、时间为当前的事件
        /// </summary>
        private DEVICE_EVENT newEvent()
        {
            DEVICE_EVENT evt = new DEVICE_EVENT();
            evt.withNoStatus();
            evt.updateEvt();
            return evt;
        }

        private ReportEventInfo create(DeviceBase device, DEVICE_EVENT evt, int evtType, bool status, bool newRecord = true)
        {
            EventDefine define;
            // Fallback when ED has no row: the name comes from the enums, emergency level applies
            // only to DuressAlarm, and there is no camera report.
            if (!eventList.TryGetValue(evtType, out define))
                define = new EventDefine { name = eventName(evtType), level = evtType == DuressAlarm ? EventLevel.EmergencyEvent : EventLevel.GeneralEvent };
            SysaniaEvent sysaniaEvent;
            // The status flag takes precedence over the level.
            if (status)
                sysaniaEvent = new SysaniaStatusEvent();
            else if (define.level == EventLevel.EmergencyEvent)
                sysaniaEvent = new SysaniaEmergencyEvent();
            else if (define.level == EventLevel.ImportantEvent)
                sysaniaEvent = new SysaniaImportEvent();
            else
                sysaniaEvent = new SysaniaGeneralEvent();
            sysaniaEvent.eventName = define.name;
            sysaniaEvent.eventDeatil = device == null ? "" : device.deviceName;
            // Both flags come from ED's rc.
            sysaniaEvent.reportCamera = sysaniaEvent.canReportCamera = define.reportCamera;

            var info = new ReportEventInfo { device = device, evt = evt, evtType = evtType, sysaniaEvent = sysaniaEvent };
            if (newRecord)
            {
                // Status events keep vi 0, so toCommand leaves the vi column out.
                if (!status)
                    info.vi = nextVi();
                // Looks up the employee through ids by card number; events without a positive card
                // keep employee null, which is written as wi 0.
                if (evt.CardNum > 0)
                    info.employee = db.localRequestDataTable("select employee.* from employee join ids on employee.wi=ids.wi where ids.id=@id",
                        new Dictionary<string, object> { { "id", evt.CardNum } }).get<Employee>();
            }
            return info;
        }

        private long nextVi()
        {
            DataTable dt = db.localRequestDataTable("select gen_id(GEN_EVENT,1) from rdb$database");
            // No row gives 0, which toCommand treats as no record number.
            return dt != null && dt.Rows.Count > 0 ? Convert.ToInt64(dt.Rows[0][0]) : 0;
        }

        private static string eventName(int evtType)
        {
            // The enums are tried in this order, so a number defined in more than one takes the
            // first one's name.
            foreach (Type type in new[] { typeof(GenerateEventType), typeof(NewAccessEventType), typeof(NewAccessSysAndLockerStatus) })
            {
                if (Enum.IsDefined(type, evtType))
                    return describe((Enum)Enum.ToObject(type, evtType));
            }
            // Example: if 0x1005 is in neither ED nor the enums, the name is "事件0x1005".
            return string.Format("事件0x{0:X}", evtType);
        }

        private static string describe(Enum value)
        {
            var field = value.GetType().GetField(value.ToString());
            var attr = (System.ComponentModel.DescriptionAttribute)Attribute.GetCustomAttribute(field, typeof(System.ComponentModel.DescriptionAttribute));
            // The member's Description text, else its name.
            return attr == null ? value.ToString() : attr.Description;
        }
    }
}
