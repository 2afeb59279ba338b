/*
 * Builds JLM time groups for the device from its JLMTimeGroup rows and sends them through
 * SetJLMWorkTime. A given ti selects one group, and a negative ti selects all of them. doUpdate
 * checks the device's answer by rebuilding each reported group from the database and comparing it
 * with Equals.
 */
using SysaniaCommon;
using ZenteRia.Config;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MidaNo.Request
{
    //卷帘门时段
    public class SendJLMTimeGroupRequest : AccessDeviceRequestBase
    {
        private int ti;
        public SendJLMTimeGroupRequest(DeviceBase device, int ti)//发送
            : base(device)
        {
            NeedAnswerRequest = true;
            this.ti = ti;
        }

        public override string RequestName
        {
            get
            {
                return string.Format("更新卷帘门时段:{0}", ti);
            }
        }

        public override int SendRequest(byte[] buffer)
        {
            // Stays 0 when no rows match, and no native call is made then.
            int ret = 0;
            // A negative ti drops the ti filter, so every group of this device is sent. For
            // example, ti=2 appends "and ti=2".
            var dt = localDataBase.localRequestDataTable(string.Format("select * from JLMTimeGroup where di={0} {1} ", controller.di, ti >= 0 ? "and ti=" + ti : ""));
            if (dt != null && dt.Rows.Count > 0)
            {
                List<JLMTIMEGROUP> tgList = new List<JLMTIMEGROUP>();
                foreach (System.Data.DataRow row in dt.Rows)
                {
                    tgList.Add(getTimeGroupFromDataBase(row));
                }

                ret = ImportDll.SetJLMWorkTime(buffer, (byte)tgList.Count, tgList.ToArray());
            }
            return ret;
        }

        /// <summary>
        /// Builds one group from a row. A null row yields a default group with no fields set.
        /// </summary>
        protected JLMTIMEGROUP getTimeGroupFromDataBase(System.Data.DataRow row)
        {
            JLMTIMEGROUP tg = new JLMTIMEGROUP();
            if (row != null)
            {
                tg.Enable = byte.Parse(row["enable"].ToString());
                // ut packs year, month, day and hour as decimal digits YYMMDDHH. For example,
                // 24061508 gives year 24, month 6, day 15 and hour 8. A year part above 255 makes
                // byte.Parse throw.
                int date = int.Parse(row["ut"].ToString());
                tg.Year = byte.Parse((date / 1000000).ToString());
                tg.Month = byte.Parse((date % 1000000 / 10000).ToString());
                tg.Day = byte.Parse((date % 10000 / 100).ToString());
                tg.Hour = byte.Parse((date % 100).ToString());
                tg.Times = new Time[6];
                List<Time> times = new List<Time>();
                tg.Num = byte.Parse(row["ti"].ToString());//时段号码
                // Exactly four periods are built from columns start1/end1 through start4/end4. An
                // invalid pair is stored as 0xFF in every field, so each position is still filled.
                for (int i = 1; i <= 4; ++i)
                {
                    Time time = new Time();
                    if (getValidTime(i, ref time, row))
                    {
                        times.Add(time);
                    }
                    else
                    {
                        times.Add(getInvalidTime());
                    }
                }
                tg.Times = times.ToArray();
            }
            return tg;
        }

        /// <summary>
        /// Times are HHMM integers, left-padded to four digits before splitting. For example, 830
        /// becomes "0830", giving hour 8 and minute 30.
        /// </summary>
        private Time getTime(int start, int end)
        {
            Time t = new Time();
            t.StartHour = byte.Parse(start.ToString().PadLeft(4, '0').Substring(0, 2));
            t.StartMinute = byte.Parse(start.ToString().PadLeft(4, '0').Substring(2, 2));
            t.EndHour = byte.Parse(end.ToString().PadLeft(4, '0').Substring(0, 2));
            t.EndMinute = byte.Parse(end.ToString().PadLeft(4, '0').Substring(2, 2));
            return t;
        }

        /// <summary>
        /// Reads startN and endN for period i. If either column does not parse as an integer, the
        /// method throws instead of returning false.
        /// </summary>
        private bool getValidTime(int i, ref Time time, System.Data.DataRow row)
        {
            bool ret = false;
            int start = int.Parse(row[string.Format("start{0}", i)].ToString());
            int end = int.Parse(row[string.Format("end{0}", i)].ToString());
            // Requires start at or above 0, start before end and end at most 2359, so a 00:00 start
            // is accepted.
            if (start < end && start >= 0 && end <= 2359)
            {
                time = getTime(start, end);
                ret = true;
            }
            return ret;
        }

        /// <summary>
        /// Gives all four hour and minute fields 0xFF.
        /// </summary>
        private Time getInvalidTime()
        {
            Time t = new Time();
            t.StartHour = 0xFF;
            t.EndHour = 0xFF;
            t.EndMinute = 0xFF;
            t.StartMinute = 0xFF;
            return t;
        }
        /// <summary>
        /// Every reported group must have a stored row for its number and must equal the group
        /// rebuilt from that row. The first missing or differing group returns false, and an empty
        /// list returns true.
        /// </summary>
        public bool doUpdate(List<JLMTIMEGROUP> card)//解析
        {
            foreach (JLMTIMEGROUP cd in card)
            {
                var dt = localDataBase.localRequestDataTable(string.Format("select * from JLMTimeGroup where di={0} and ti={1} ", controller.di, cd.Num));
                if (dt != null && dt.Rows.Count > 0)
                {
                    JLMTIMEGROUP tg = getTimeGroupFromDataBase(dt.Rows[0]);
                    if (!tg.Equals(cd))
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            return true;
        }
    }
}
