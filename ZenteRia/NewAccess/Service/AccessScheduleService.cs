/*
 * Keeps each tunnel's schedules in TUNNEL_SCHEDULE, where a row points to seven time groups, and
 * translates between the device's byte indexes and database ids. addScheduleS maps each schedule's
 * seven device time-group indexes to ids through AccessTunnelTimeGroupService before writing. list
 * reads the rows back and passes an id-keyed time-group map to fillDt for each one. scheduleDic
 * builds on list so that AddPris can find schedules by sid.
 */
using SysaniaCommon;
using SysaniaCommon.NetWork;
using NormeTec;
using ZenteRia.Events;
using ZenteRia.Model;
using ZenteRia.NewAccess.Model;
using System.Collections.Generic;
using System.Linq;
using util = SysaniaCommon.Util;

namespace ZenteRia.NewAccess.Service
{
    public class AccessScheduleService
    {
        private AccessScheduleService()
        {
        }

        public static readonly AccessScheduleService Instance = new AccessScheduleService();
        
        /// <summary>
        /// Replaces the tunnel's schedules: existing rows are deleted in the same batch as the
        /// new inserts, so a failed batch leaves the existing schedules in place.
        /// </summary>
        public bool addScheduleS(int tunnelId, List<ScheduleInfo> list)
        {
           
            List<string> sqlList = new List<string>();
            sqlList.Add(string.Format("delete from TUNNEL_SCHEDULE where TUNNEL_ID={0} ", tunnelId));

            Dictionary<byte, TunnelTimeGroup> timeDic = AccessTunnelTimeGroupService.Instance.getDicByTunnelId(tunnelId);
            // sid comes from the position in the list and overwrites any incoming value: the first
            // schedule gets 0, the third gets 2. Because of the byte cast, a 257th schedule would
            // wrap to 0.
            var index = 0;
            foreach (var item in list)
            {
                item.sid = (byte)index++;
                  // An index that is not among the tunnel's time groups leaves that t field as it
                  // was, and that value is written unchanged.
                  if(timeDic.ContainsKey(item.dt1))
                  {
                      item.t1 = timeDic[item.dt1].id;
                  }
                  if (timeDic.ContainsKey(item.dt2))
                  {
                      item.t2 = timeDic[item.dt2].id;
                  }
                  if (timeDic.ContainsKey(item.dt3))
                  {
                      item.t3 = timeDic[item.dt3].id;
                  }
                  if (timeDic.ContainsKey(item.dt4))
                  {
                      item.t4 = timeDic[item.dt4].id;
                  }
                  if (timeDic.ContainsKey(item.dt5))
                  {
                      item.t5 = timeDic[item.dt5].id;
                  }
                  if (timeDic.ContainsKey(item.dt6))
                  {
                      item.t6 = timeDic[item.dt6].id;
                  }
                  if (timeDic.ContainsKey(item.dt7))
                  {
                      item.t7 = timeDic[item.dt7].id;
                  }
                // The name is the fixed text 排班 followed by the sid, for example 排班2. The seven
                // time ids, the tunnel id and the sid are placed in the statement unquoted.
                sqlList.Add(string.Format("insert into TUNNEL_SCHEDULE(SCHEDULE_name,TUNNEL_Time_ID1,TUNNEL_Time_ID2,TUNNEL_Time_ID3,TUNNEL_Time_ID4,TUNNEL_Time_ID5,TUNNEL_Time_ID6,TUNNEL_Time_ID7,TUNNEL_ID,SCHEDULE_SID) values('{0}',{1},{2},{3},{4},{5},{6},{7},{8},{9})",
                    "排班"+item.sid,
                     item.t1,
                     item.t2,
                     item.t3,
                     item.t4,
                     item.t5,
                     item.t6,
                     item.t7,
                     tunnelId,
                     item.sid));
            }
            return DataBaseRequestHandleCenter.Instance.ExecuteBatch(sqlList);                 
        }

        /// <summary>
        /// Maps schedule sid to schedule for the tunnel; Add throws if two rows share the same sid.
        /// </summary>
        public Dictionary<byte, ScheduleInfo> scheduleDic(int tunnelId)
        {
            Dictionary<byte, ScheduleInfo> result = new Dictionary<byte, ScheduleInfo>();
            // Entries come from list, so their dt fields have already gone through fillDt.
            var scheduleList =  list(tunnelId);
            foreach (var item in scheduleList)
	            {
		        result.Add(item.sid,item);
	            }
            return result;
        }

        /**
         * 删除所有通道排班
         * 
         * @param tunnelId
         */
        public void deleteAllByTuunnelId(int tunnelId)
        {
            // The delete runs through localRequestDataTable and its return is ignored, so the
            // caller gets no success result.
            DataBaseRequestHandleCenter.Instance.localRequestDataTable(string.Format("delete from TUNNEL_SCHEDULE where TUNNEL_ID={0} ", tunnelId));
        }

        /**
         * 取排班信息
         * 
         * @param tunnelId
         * @return
         */
        public List<ScheduleInfo> list(int tunnelId)
        {
            // This map is keyed by time-group id, the reverse of the byte-keyed map addScheduleS
            // uses, and each row read from TUNNEL_SCHEDULE is passed to fillDt with it.
            Dictionary<int, TunnelTimeGroup> timeDic = AccessTunnelTimeGroupService.Instance.getIdDicByTunnelId(tunnelId);
            List<ScheduleInfo> result = DataBaseRequestHandleCenter.Instance.localRequestDataTable(string.Format("select  *  from   TUNNEL_SCHEDULE  where TUNNEL_ID={0}   ",tunnelId)).list<ScheduleInfo>();
            foreach (var item in result)
            {
                item.fillDt(timeDic);
            }
            return result;
        }
    }
}
