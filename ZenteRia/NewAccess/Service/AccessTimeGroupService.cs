/*
 * Reads and adds rows of the N_Timegroup table through one Instance; each row has four start and
 * end times and four unlock types. getIdByData matches a group against a list loaded earlier, for
 * example from allGroup. AddGroup inserts a group and returns its id by reading the maximum
 * TIME_ID afterwards.
 */
using SysaniaCommon;
using NormeTec;
using ZenteRia.NewAccess.Model;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace ZenteRia.NewAccess.Service
{
    public class AccessTimeGroupService
    {
        private AccessTimeGroupService()
        {
        }

        public static readonly AccessTimeGroupService Instance = new AccessTimeGroupService();

        /// <summary>
        /// Returns the id of the first entry that sameGroup accepts, or 0 when none does or the
        /// list is empty.
        /// </summary>
        public int getIdByData(TimeGroup group, List<TimeGroup> list)
        {
            foreach (var timeGroup in list)
            {
                if (group.sameGroup(timeGroup))
                {
                    return timeGroup.id;
                }
            }
            return 0;
        }
        /// <summary>
        /// 取得所有组
        /// </summary>
        /// <returns></returns>
        public  List<TimeGroup> allGroup()
        {
            return DataBaseRequestHandleCenter.Instance.localRequestDataTable(string.Format("select * from   N_Timegroup   ")).list<TimeGroup>();
        }

        private int getMaxId()
        {
            DataTable dt = DataBaseRequestHandleCenter.Instance.localRequestDataTable(string.Format("select max(TIME_ID) from   N_Timegroup   "));
            // Returns 1 when the query gives back no rows; otherwise the highest TIME_ID.
            if (dt.hasRows())
            {
                return int.Parse(dt.Rows[0][0].ToString());
            }
            return 1;
           
        }

        public int AddGroup(TimeGroup group)
        {
            // Every group gets the fixed name 新增时段. The result is 0 if the insert fails; otherwise
            // it is whatever getMaxId reads right after the insert.
            if (DataBaseRequestHandleCenter.Instance.localRequestOk(string.Format("insert into N_Timegroup(start1,end1,start2,end2,start3,end3,start4,end4,unlock_Type1,unlock_Type2,unlock_Type3,unlock_Type4,TIME_NAME) values({0},{1},{2},{3},{4},{5},{6},{7},{8},{9},{10},{11},'{12}')",
                group.time1Start,
                group.time1End,
                group.time2Start,
                group.time2End,
                group.time3Start,
                group.time3End,
                group.time4Start,
                group.time4End,
                group.unlockType1,
                group.unlockType2,
                group.unlockType3,
                group.unlockType4,
                "新增时段")))
            {
                return getMaxId();
            }
            return 0;
        }
    }
}
