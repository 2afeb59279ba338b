/*
 * Holds the fields shared by every event type and a process-wide cache of event definitions keyed
 * by et. loadEventDefineInfoDic fills the cache from the ED table under a lock. getEventLevel
 * reads an event's level from the cache, loading it first when it is empty. Subclass constructors
 * run after this one, so the CameraTunnel default set here applies unless a subclass changes it.
 */
namespace ZenteRia.Model.Event
{
    using System;
    using ZenteRia;
    using System.Collections.Generic;
    using System.Linq;

    using NormeTec;

    /// <summary>
    /// 事件编辑器中定义实例，使用EventLevel区分
    /// </summary>
    public abstract class SysaniaEvent
    {
        public SysaniaEvent()
        {
            this.CameraTunnel = CameraTunnel.Disable;
        }

        /// <summary>
        /// The loader replaces this whole reference instead of filling it in place, so readers see
        /// either the empty dictionary or the complete new one.
        /// </summary>
        public static Dictionary<int, EventDefineInfo> eventDefineInfoDic = new Dictionary<int, EventDefineInfo>();

        private static readonly object eventDefineInfoLock = new object();


        public string eventName { get; set; }

        public string eventDeatil { get; set; }

        public EventLevel level { get; set; }

        public string levelString
        {
            get
            {
                return SysaniaCommon.EnumToString.GetName(this.level);
            }
        }
        public bool reportCamera { get; set; }

        public bool canReportCamera { get; set; }

        public CameraTunnel CameraTunnel { get; set; }

        /// <summary>
        /// 是否已确认
        /// </summary>
        public byte bConfirmed { get; set; }


        /// <summary>
        /// 克隆当前对象，返回克隆出来的新事件
        /// </summary>
        /// <returns></returns>
        public SysaniaEvent Clone()
        {
            // This is a shallow copy: the clone gets the same field values, and its string
            // properties point at the same instances.
            return (SysaniaEvent)this.MemberwiseClone();
        }
    
        public static void loadEventDefineInfoDic()
        {
            // The count is checked outside the lock for speed and again inside it, so concurrent
            // first callers query ED only once. If ED has no rows the cache stays empty, and the
            // next call queries again.
            if (eventDefineInfoDic.Count < 1)
            {
                lock (eventDefineInfoLock)
                {
                    if (eventDefineInfoDic.Count < 1)
                    {
                        var dataTable = DataBaseRequestHandleCenter.Instance.localRequestDataTable("select * from ED");
                        if (dataTable.Rows.Count > 0)
                        {
                            var loadedDic = new Dictionary<int, EventDefineInfo>();
                            foreach (System.Data.DataRow dr in dataTable.Rows)
                            {
                                EventDefineInfo eventDefineInfo = new EventDefineInfo();
                                eventDefineInfo.fillData(dr);
                                // A duplicate et in ED makes Add throw and leaves the cache
                                // empty.
                                loadedDic.Add(eventDefineInfo.et, eventDefineInfo);
                            }
                            eventDefineInfoDic = loadedDic;
                        }
                    }

                }
            }

        }

        public static EventLevel getEventLevel(int et)
        {
            if (eventDefineInfoDic.Count < 1)
            {
                loadEventDefineInfoDic();
            }
            if (eventDefineInfoDic != null && eventDefineInfoDic.ContainsKey(et))
            {
                return (EventLevel)eventDefineInfoDic[et].ek;
            }
            else
            {
                // An unknown et, or a cache that is still empty, gives EventLevel.All. For
                // example, an et of 7 that is absent from ED returns All.
                return EventLevel.All;
            }
        }

    }
}
