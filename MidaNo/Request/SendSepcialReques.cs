/*
 * Sets the special operation a tunnel performs after a successful check, either for combinations
 * (id 1, command 7) or for individuals (any other id, command 8). SendRequest reads the
 * access_special row for the device and id. It copies door type, privilege type, delay, operation
 * and work time, then turns five start/end pairs into Time1 periods. Any pair that fails the range
 * check becomes an all-0xff period. The built struct is kept in sepcial so doUpdate can compare it
 * with a read-back value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
namespace MidaNo.Request
{
    /// <summary>
    /// 设置通道进入特殊操作
    /// </summary>
    public class SendSepcialReques : AccessDeviceRequestBase
    {
        ACCESSSEPCIAL sepcial;
        public SendSepcialReques(DeviceBase device,int id) : base(device) {
            sepcial = new ACCESSSEPCIAL();
                this.id = id;
            // Id 1 selects command type 7; every other id gives 8.
            if (id == 1)
            {
                commandType = 7;
            }
            else
            {
                commandType = 8;
            }
        }

        public int id { get; set; }

        public int commandType { get; private set; }
        public override string RequestName
        {
            get
            {
                return string.Format("设置验证通过特殊操作: {0}" , id == 1 ? "组合" : "个人");
            }
        }

        /// <summary>
        /// 获得有效时间
        /// </summary>
        /// <param name="i"></param>
        /// <param name="time"></param>
        /// <param name="row"></param>
        /// <returns></returns>
        private bool getValidTime(int i, ref Time1 time, DataRow row)
        {
            bool result = false;
            // start and end are stored as integers in hhmmss form, for example 83000 for 08:30:00.
            int start = int.Parse(row[string.Format("start{0}",i)].ToString());
            int end = int.Parse(row[string.Format("end{0}",i)].ToString());
            // A pair counts only when start is before end and both lie between 0 and 235959, so
            // equal times or an end of 0 are rejected.
            if (start < end && start >= 0 && end <= 235959)
            {

                time = getTime(start, end);
                result = true;
            }
            return result;
        }

        /// <summary>
        /// 该表时间
        /// </summary>
        /// <param name="start"></param>
        /// <param name="end"></param>
        /// <returns></returns>
        private Time1 getTime(int start,int end)
        {
            // Each value is left-padded to six digits and split into pairs: 83000 becomes 083000,
            // giving hour 8, minute 30, second 0.
            return new Time1()
            {
                StartHour = byte.Parse(start.ToString().PadLeft(6,'0').Substring(0,2)),
                StartMinute = byte.Parse(start.ToString().PadLeft(6, '0').Substring(2, 2)),
                StartSecond = byte.Parse(start.ToString().PadLeft(6, '0').Substring(4, 2)),
                EndHour = byte.Parse(end.ToString().PadLeft(6, '0').Substring(0, 2)),
                EndMinute = byte.Parse(end.ToString().PadLeft(6, '0').Substring(2, 2)),
                EndSecond = byte.Parse(end.ToString().PadLeft(6, '0').Substring(4, 2)),
            };
        }
        /// <summary>
        /// 无效时间
        /// </summary>
        /// <returns></returns>
        private Time1 getInvalidTime()
        {
            // Used for any slot whose stored pair fails the range check in getValidTime.
            return new Time1()
            {
                StartHour = 0xff,EndHour=0xff,EndSecond=0xff,StartMinute=0xff,EndMinute=0xff,StartSecond=0xff
            };
        }
        public override int SendRequest(byte[] buffer)
        {
            int result = 0;
            // The id is written into the query as quoted text.
            DataTable dtGroup = localDataBase.localRequestDataTable(string.Format("select * from  access_special where di={0} and id='{1}'", accessDev.di,id ), null);
            if (dtGroup != null && dtGroup.Rows.Count > 0)
            {
                sepcial.doorType = byte.Parse(dtGroup.Rows[0]["DOORTYPE"].ToString());
                sepcial.priType = byte.Parse(dtGroup.Rows[0]["priType"].ToString());
                // DELAYMS is parsed as a short, so values outside −32768 to 32767 throw.
                sepcial.outputMS = short.Parse(dtGroup.Rows[0]["DELAYMS"].ToString());
                sepcial.opertionType = byte.Parse(dtGroup.Rows[0]["OPERATIONTYPE"].ToString());
                sepcial.WorkTime =byte.Parse( dtGroup.Rows[0]["ValidTimer"].ToString());
                List<Time1> times = new List<Time1>();
                // Exactly five periods are always sent, in column order, so a bad pair in slot 2
                // leaves slots 3 to 5 in their places.
                for(int i = 1; i <= 5; ++i)
                {
                    Time1 _time = new Time1();
                    if (getValidTime(i, ref _time, dtGroup.Rows[0]))
                    {
                        times.Add(_time);
                    }
                    else
                    {
                        times.Add(getInvalidTime());
                    }
                }
                sepcial.Times = times.ToArray();
                result = ImportDll.SetSepcailOp(buffer,(byte)commandType,sepcial);
            }
            // Zero when no access_special row matches.
            return result;
        }

        public bool doUpdate(  ACCESSSEPCIAL info)
        {
            return info.Equals(sepcial);
        }
    }
}
