/*
 * Turns rows of the timegroup table into TIMEGROUP structures of six Time slots. It also checks a
 * group returned by a device against the matching row. Each slot comes from start{i} and end{i}
 * columns holding times as HHMM integers. A slot that fails the range check is replaced by an
 * all-255 marker, so each group always has six entries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using NormeTec;
using ZenteRia.Model.Event;

namespace MidaNo.Request
{
    /// <summary>
    /// 操作相关时段的命令请求
    /// </summary>
    public abstract class TimeGroupRequest : AccessDeviceRequestBase
    {

        public TimeGroupRequest(DeviceBase device)
            : base(device)
        {
            NeedAnswerRequest = true;
        }


        public GenerateEventType CurrentEvent { get; protected set; }



        /// <summary>
        /// 获取一个表示时间的自定义对象
        /// </summary>
        /// <param name="start"></param>
        /// <param name="end"></param>
        /// <returns></returns>
        private Time getTime(int start, int end)
        {
            // Pads the HHMM integer to four digits and splits it: 830 becomes "0830", giving hour
            // 8 and minute 30; 1745 gives 17 and 45.
            return new Time() { StartHour = byte.Parse(start.ToString().PadLeft(4, '0').Substring(0, 2)), StartMinute = byte.Parse(start.ToString().PadLeft(4, '0').Substring(2, 2)), EndHour = byte.Parse(end.ToString().PadLeft(4, '0').Substring(0, 2)), EndMinute = byte.Parse(end.ToString().PadLeft(4, '0').Substring(2, 2)) };
        }

        /// <summary>
        /// 有效的时间
        /// </summary>
        /// <param name="i"></param>
        /// <param name="time"></param>
        /// <param name="row"></param>
        /// <returns></returns>
        private bool getValidTime(int i, ref Time time, DataRow row)
        {
            bool ValidTime = false;
            // int.Parse throws on a non-numeric or DBNull column, because DBNull's ToString is
            // empty.
            int start = int.Parse(row["start" + i].ToString());
            int end = int.Parse(row["end" + i].ToString());
            // A slot is valid only if 0 <= start < end <= 2359; otherwise it becomes the 255
            // invalid marker.
            if (start < end && start >= 0 && end <= 2359)
            {
                time = getTime(start, end);
                ValidTime = true;
            }
            // When the check fails, time is left as the caller passed it and false is returned.
            return ValidTime;
        }

        /// <summary>
        /// 返回一个无效时间
        /// </summary>
        /// <returns></returns>
        private Time getInvalidTime()
        {
            return new Time() { StartHour = 255, EndHour = 255, EndMinute = 255, StartMinute = 255 };
        }


        protected TIMEGROUP getTimeGroupFromDataBase(DataRow row)
        {
            TIMEGROUP newGroup = new TIMEGROUP();
            if (row != null)
            {
                List<Time> list = new List<Time>();
                // Num comes from ti and Position is Num - 1, so ti 1 maps to position 0; in the
                // default unchecked context, ti 0 wraps Position to 255.
                newGroup.Num = byte.Parse(row["ti"].ToString());
                newGroup.Position = (byte)(newGroup.Num - 1);
                // Invalid slots are kept as placeholders rather than skipped, so slot i always
                // sits at index i - 1.
                for (int i = 1; i <= 6; i++)
                {
                    Time time = new Time();
                    if (getValidTime(i, ref time, row))
                    {
                        list.Add(time);
                    }
                    else
                    {
                        list.Add(getInvalidTime());
                    }
                }
                newGroup.Times = list.ToArray();
            }
            return newGroup;
        }



        /// <summary>
        /// 处理返回的时段
        /// </summary>
        /// <param name="tg"></param>
        /// <returns></returns>
        public virtual bool handleTimeGroup(TIMEGROUP tg)
        {
            bool result = false;
            string commandStr = string.Format(@"select * from timegroup where ti={0}", tg.Num);
            DataTable dt = localDataBase.localRequestDataTable(commandStr,null);
            // With exactly one row, the result is whether tg equals the database group. With no
            // row or with duplicates, it is true only when tg.IsValidGroup() is false.
            if (dt != null && dt.Rows.Count == 1)
            {
                result = tg.Equals(getTimeGroupFromDataBase(dt.Rows[0]));
            }
            else
            {
                result = !tg.IsValidGroup();
            }
            return result;
        }


        /// <summary>
        /// Each of the six slots gets only StartHour 255; its other fields keep the default value
        /// 0.
        /// </summary>
        protected TIMEGROUP EmptyGroup(byte Num)
        {
            TIMEGROUP t = new TIMEGROUP();
            t.Position = (byte)(Num - 1);
            t.Num = Num;
            t.Times = new Time[6];
            for (int i = 0; i < 6; i++)
            {
                t.Times[i].StartHour = 255;
            }
            return t;
        }
    }
}
