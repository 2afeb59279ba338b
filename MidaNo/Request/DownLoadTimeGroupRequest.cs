/*
 * Reads every stored time group and lays them into a fixed table of 16 slots, numbered 1 to 16.
 * The native SendWorkTimeGroup encodes that table into the buffer. The device's reply is judged by
 * the base handleTimeGroup and recorded as an update-ok or update-failed event.
 */
using SysaniaCommon;
using ZenteRia.Config;
using System.Collections.Generic;
using System.Linq;
using ZenteRia.Model.Event;

namespace MidaNo.Request
{
    //下载时段
    public class DownLoadTimeGroupRequest : TimeGroupRequest
    {
        public DownLoadTimeGroupRequest(DeviceBase device)
            : base(device)
        {
        }

        public override string RequestName
        {
            get
            {
                return "下载时段";
            }
        }

        public override int SendRequest(byte[] buffer)
        {
            // The query has no device filter, so all rows of timegroup are read for whichever
            // device this request targets.
            var dt = localDataBase.localRequestDataTable(string.Format("select * from timegroup "));
            if (dt != null)
            {
                List<TIMEGROUP> groupList = new List<TIMEGROUP>();
                foreach (System.Data.DataRow row in dt.Rows)
                {
                    TIMEGROUP tg = getTimeGroupFromDataBase(row);
                    groupList.Add(tg);
                }

                // Slot i holds group number i+1. Rows numbered outside 1 to 16 are ignored, so the
                // native call always receives exactly 16 entries.
                TIMEGROUP[] bygroup = new TIMEGROUP[16];
                for (int i = 0; i < 16; i++)
                {
                    byte num = (byte)(i + 1);
                    TIMEGROUP find = groupList.Find(tg => { return tg.Num == num; });
                    // When the group found for this number has null Times, EmptyGroup(num) fills
                    // the slot. For example, if only groups 1 and 3 are stored, slot 1 gets
                    // EmptyGroup(2).
                    if (find.Times == null)
                    {
                        bygroup[i] = EmptyGroup(num);
                    }
                    else
                    {
                        bygroup[i] = find;
                    }
                }

                sendBackLength = ImportDll.SendWorkTimeGroup(buffer, 16, bygroup);
            }
            return sendBackLength;
        }

        public override bool handleTimeGroup(TIMEGROUP tg)
        {
            // The base result alone decides success. This override only maps it to the event left
            // in CurrentEvent.
            bool ret = base.handleTimeGroup(tg);
            if (ret)
            {
                CurrentEvent = GenerateEventType.UpdateTimeGroupOK;
                return ret;
            }
            else
            {
                CurrentEvent = GenerateEventType.UpdateTimeGroupFaild;
                return ret;
            }
        }
    }
}
