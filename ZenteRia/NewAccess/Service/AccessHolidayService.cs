/*
 * Stores a tunnel's holidays, each with its date ranges linked to tunnel time groups, and reads
 * them back. addHolidays numbers the holidays by list order. For each holiday, AddHolidayWithItem
 * inserts the TUNNEL_HOLIDAY row, takes the newest HOLIDAY_ID as its ID and then batches the
 * TUNNEL_HOLIDAY_IDS rows. list and holidayDic rebuild the holidays with their items, and
 * holidayDic keys them by that sequence number for AccessComboService.
 */
using System.Collections.Generic;
using SysaniaCommon;
using ZenteRia.NewAccess.Model;
using NormeTec;

namespace ZenteRia.NewAccess.Service
{
    /// <summary>
    /// 时间组管理 包含增删查等操作
    /// </summary>
    public class AccessHolidayService
    {
        /// <summary>
        /// 私有构造
        /// </summary>
        private AccessHolidayService()
        {

        }

        /// <summary>
        /// 静态实例
        /// </summary>
        public static readonly AccessHolidayService Instance=new AccessHolidayService();

        public bool addHolidays(int tunnelId, List<HolidayInfo> list)
        {
            var timeGroupDic = AccessTunnelTimeGroupService.Instance.getDicByTunnelId(tunnelId);

            int count = 0;
            foreach (var holidayInfo in list)
            {
                // sid is the position in the list, starting at 0. The byte cast keeps only the low
                // 8 bits, so a 257th entry would get 0 again.
                holidayInfo.sid = (byte) count++;

                holidayInfo.tunnelId = tunnelId;
                // Stops at the first failed holiday and returns false. Holidays already written
                // stay in the database.
                if (!AddHolidayWithItem(holidayInfo, timeGroupDic))
                {
                    return false;
                }
            }
            return true;

        }
        /// <summary>
        /// 添加节假日基础类
        /// </summary>
        /// <param name="info"></param>
        /// <returns></returns>
        public int AddHoliday(HolidayInfo info)
        {
            var result = DataBaseRequestHandleCenter.Instance.localRequestOk(string.Format("insert into TUNNEL_HOLIDAY(holoday_name,TUNNEL_ID,HOLIDAY_SID) values('{0}',{1},{2})",
                "节假日" + info.sid, info.tunnelId, info.sid));
            if (result)
            {
                // The new row's ID is taken to be the largest HOLIDAY_ID after the insert.
                return getMaxId();
            }
            // On failure this returns -1, and AddHolidayWithItem then writes no items.
            return -1;
        }
        
        /// <summary>
        /// 获取当前最大的id
        /// </summary>
        /// <returns></returns>
        private int getMaxId()
        {
            var dt = DataBaseRequestHandleCenter.Instance.localRequestDataTable(string.Format("select max(HOLIDAY_ID) from   TUNNEL_HOLIDAY   "));
            if (dt.hasRows())
            {
                return int.Parse(dt.Rows[0][0].ToString());
            }
            // When the result has no rows, 1 is returned.
            return 1;
        }

        /// <summary>
        /// 增加节假日对象
        /// </summary>
        /// <param name="info"></param>
        /// <param name="dic"></param>
        /// <returns></returns>
        public bool AddHolidayWithItem(HolidayInfo info, Dictionary<byte, TunnelTimeGroup> dic)
        {
            var holidayId = AddHoliday(info);
            if (holidayId < 0)
            {
                return false;
            }
            var sqlList = new List<string>();
            foreach (HolidayItem i in info.itemsList)
            {
                // An item whose timeIndex has no time group for the tunnel keeps the timeId it
                // already had.
                if (dic.ContainsKey(i.timeIndex))
                {
                    i.timeId = dic[i.timeIndex].id;
                }
                sqlList.Add(string.Format("insert into TUNNEL_HOLIDAY_IDS(HOLIDAY_ID,START_DATE,END_DATE,TUNNEL_Time_ID) values({0},{1},{2},{3})",
                    holidayId, i.start, i.end, i.timeId));
            }
            return DataBaseRequestHandleCenter.Instance.ExecuteBatch(sqlList);
            
        }
        /// <summary>
        /// 根据门ID找到当前门的已经维护的节假日对象，包含节假日下的相关时间组
        /// </summary>
        /// <param name="tunnelId"></param>
        /// <returns></returns>
        public Dictionary<byte, HolidayInfo> holidayDic(int tunnelId)
        {
            var result = new Dictionary<byte, HolidayInfo>();
            foreach (var holidayInfo in list(tunnelId))
            {
                // Dictionary.Add throws if two holidays of the tunnel share a sid.
                result.Add(holidayInfo.sid, holidayInfo);
            }
            return result;
        }

        /// <summary>
        /// 根据门ID  列出当前门下所有已维护的节假日对象，包含节假日下的相关时间组
        /// </summary>
        /// <param name="tunnelId"></param>
        /// <returns></returns>
        public List<HolidayInfo> list(int tunnelId)
        {
            var list = DataBaseRequestHandleCenter.Instance.localRequestDataTable(string.Format("select  *  from   TUNNEL_HOLIDAY where TUNNEL_ID={0}   ", tunnelId)).list<HolidayInfo>();
            // The time-group dictionary is loaded once for the tunnel and shared by every item's
            // fillDt, while items are queried one holiday at a time.
            var tunnelTimeDic = AccessTunnelTimeGroupService.Instance.getIdDicByTunnelId(tunnelId);
            foreach (var holidayInfo in list)
            {
                var listItem = listItems(holidayInfo);
                foreach (var t in listItem)
                {
                    t.fillDt(tunnelTimeDic);
                }
                holidayInfo.itemsList.AddRange(listItem);
            }
            return list;
        }

        /// <summary>
        /// 根据 节假日ID  列出时间组
        /// </summary>
        /// <param name="info"></param>
        /// <returns></returns>
        public List<HolidayItem> listItems(HolidayInfo info)
        {
            var dt = DataBaseRequestHandleCenter.Instance.localRequestDataTable(
                string.Format("select  *  from   TUNNEL_HOLIDAY_IDS where HOLIDAY_ID={0}   ", info.id));
            return dt.list<HolidayItem>();
        }
        
        /// <summary>
        /// 删除所有节假日根据门
        /// </summary>
        /// <param name="tunnelId"></param>
        public void deleteAllByTuunnelId(int tunnelId)
        {
            // The delete uses the data-table request, and its result is not checked.
            DataBaseRequestHandleCenter.Instance.localRequestDataTable(
                string.Format("delete from TUNNEL_HOLIDAY where TUNNEL_ID={0} ",
                    tunnelId));
        }

    }
}
