/*
 * Holds one reported event and turns it into insert SQL text. Every command method goes through
 * toCommand. They differ only in the target table (the server's event table or CONFIRMEVENT) and
 * in where er and the card number come from.
 */
namespace ZenteRia.Model.Event
{
    using MidaNo;
    using ZenteRia.NewAccess.Model;
    using PackageType = ZenteRia.NewAccess.Constant.PackageType;

    /// <summary>
    /// 上报的一条事件：设备、设备事件数据、事件号与事件定义
    /// </summary>
    public class ReportEventInfo
    {
        /// <summary>
        /// 事件记录号（事件表 VI）
        /// </summary>
        public long vi { get; set; }
        public DeviceBase device { get; set; }
        public DEVICE_EVENT evt { get; set; }
        /// <summary>
        /// 事件号（事件表 ET）
        /// </summary>
        public int evtType { get; set; }
        public SysaniaEvent sysaniaEvent { get; set; }
        public PackageType packgageType { get; set; }
        public byte tunnelIndex { get; set; }
        /// <summary>
        /// 1：设备上传的库存事件
        /// </summary>
        public int fromSource { get; set; }
        public Employee employee { get; set; }

        /// <summary>
        /// 事件带有输入/输出/锁状态
        /// </summary>
        public bool havStatus()
        {
            // -1 in any of these fields means that value is absent.
            return evt.DInput != -1 || evt.DOutput != -1 || evt.LockS != -1;
        }

        public string eventGenerateCommand()
        {
            return toCommand(ServerInfo.Instance.EventTableName, evt.Owner, evt.CardNum);
        }

        public string eventGenerateConfirmCommand()
        {
            return toCommand("CONFIRMEVENT", evt.Owner, evt.CardNum);
        }

        public string localEventToCmdString(int er)
        {
            return toCommand(ServerInfo.Instance.EventTableName, er, evt.CardNum);
        }

        public string localEventToCmdString(int er, long card)
        {
            return toCommand(ServerInfo.Instance.EventTableName, er, card);
        }

        /// <summary>
        /// 事件时间（十六进制存放的 yyyyMMddHHmmss）转为十进制数字
        /// </summary>
        private long eventTime()
        {
            long time;
            // EventTime's hexadecimal digits are read back as a decimal number; if they contain
            // A–F, the parse fails and the current time is used.
            return long.TryParse(evt.EventTime.ToString("X"), out time) ? time : SysaniaCommon.CommonHandler.DateTimeTolong(System.DateTime.Now);
        }

        private string toCommand(string table, int er, long card)
        {
            // vi and its column appear only when vi > 0. Values are written into the text
            // directly: a null device or employee gives 0, ek is the level's number, and the
            // detail is quoted with single quotes doubled.
            return string.Format("insert into {0}({1}di,etm,et,ek,er,sa,sb,sc,sd,sr,ei,eo,ec,ti,wi,ee,cf) values({2}{3},{4},{5},{6},{7},{8},{9},{10},{11},{12},{13},{14},{15},{16},{17},'{18}',{19})",
                table, vi > 0 ? "vi," : "", vi > 0 ? vi + "," : "", device == null ? 0 : device.di, eventTime(), evtType, (int)sysaniaEvent.level, er,
                evt.LockA, evt.LockB, evt.LockC, evt.LockD, evt.LockS, evt.DInput, evt.DOutput, card, tunnelIndex,
                employee == null ? 0 : employee.wi, (sysaniaEvent.eventDeatil ?? "").Replace("'", "''"), sysaniaEvent.bConfirmed);
        }
    }
}
