/*
 * Stores and queries tunnel access privileges in the TUNNEL_PRI table through the shared
 * DataBaseRequestHandleCenter singleton, exposed as one Instance. AddPris turns a list of
 * privileges from a device into one batch of inserts. For each entry it finds the employee by card
 * or finger id, creating a device employee when none matches, and swaps the device's schedule and
 * holiday indexes for database ids taken from the tunnel's current schedules and holidays. The
 * load methods share one join of TUNNEL_PRI with schedule, holiday and employee rows and differ
 * only in their filter. The update methods rewrite flag columns by tunnel or by PRI_ID.
 */
using SysaniaCommon.NetWork;
using ZenteRia.Model;
using ZenteRia.NewAccess.Model;
using NormeTec;
using ZenteRia.Events;
using System;
using System.Collections.Generic;
using System.Linq;
using util = SysaniaCommon.Util;
using SysaniaCommon;
using ZenteRia.NewAccess.Constant;

namespace ZenteRia.NewAccess.Service
{
    public class AccessPriService
    {
        private AccessPriService()
        {
        }

        public static readonly AccessPriService Instance = new AccessPriService();
        
        /// <summary>
        /// Returns the result of a single ExecuteBatch holding one insert per list entry, so
        /// nothing is written until every entry has been processed, and an empty list sends an
        /// empty batch. It only inserts; deleteByTunnel is the method here that removes a tunnel's
        /// existing rows.
        /// </summary>
        public bool AddPris(int tunnelId, List<PriInfo> list, ulong deviceId, string devName)
        {
                // Both maps are filled from the existing employees and passed to the lookup for
                // every entry. New employees are added to them below, so the lookup for later
                // entries in the same list sees them.
                Dictionary<uint, Employee> cardDic = new Dictionary<uint, Employee>();
                Dictionary<uint, Employee> fingerDic = new Dictionary<uint, Employee>();

                AccessEmployeeService.Instance.fillEmployeeDic(cardDic, fingerDic);
                List<string> sqlList = new List<string>();
                // Both maps are keyed by the byte index the device uses. scheduleDic builds its
                // map with Dictionary.Add, so two schedule rows with the same sid for this tunnel
                // throw here, before any insert is queued.
                Dictionary<byte, HolidayInfo> holidayDic = AccessHolidayService.Instance.holidayDic(tunnelId);
                Dictionary<byte, ScheduleInfo> scheduleDic = AccessScheduleService.Instance.scheduleDic(tunnelId);
                foreach (var item in list)
                {
                    Employee employee = AccessEmployeeService.Instance.getEmployeeByCardIdOrFingerId(item, cardDic, fingerDic,deviceId, devName);
                    if (employee == null)
                    {
                        employee = new Employee();
                        // AddDeviceEmployee supplies the wi of the new employee. Card and finger
                        // are copied from the entry so the new employee can be indexed in the maps
                        // below.
                        employee.wi = AccessEmployeeService.Instance.AddDeviceEmployee(item);
                        employee.cardId = item.cardNo;
                        employee.fingerId = item.fingerCrc;
                        // Zero means no card or no finger, so nothing is indexed. Dictionary.Add
                        // throws if the key is already present, which would end the whole call
                        // before ExecuteBatch runs.
                        if (employee.cardId > 0)
                        {
                            cardDic.Add(employee.cardId, employee);
                        }
                        if (employee.fingerId > 0)
                        {
                            fingerDic.Add(employee.fingerId, employee);
                        }
                    }

                    // An index that is not in the map leaves schedule id as it came in; a value of
                    // 0 or less is written as SQL null further down.
                    if (scheduleDic.ContainsKey(item.ScheduleIndex))
                    {
                        item.schudeleId = scheduleDic[item.ScheduleIndex].id;
                    }

                    // Same rule for holidays: an unknown index keeps the incoming holidayId.
                    if (holidayDic.ContainsKey(item.holidayIndex))
                    {
                        item.holidayId = holidayDic[item.holidayIndex].id;
                    }

                    item.wi = employee.wi;
                    // Both default to the text null, which is placed unquoted in the statement so
                    // the columns get SQL NULL. For example, holidayId 0 stays "null" and
                    // holidayId 5 becomes "5".
                    var holidayId = "null";
                    var sid = "null";

                    if (item.holidayId > 0)
                    {
                        holidayId = item.holidayId.ToString();
                    }

                    if (item.schudeleId > 0)
                    {
                        sid = item.schudeleId.ToString();
                    }
                    
                    // The password is the only quoted value, and doubling each single quote keeps
                    // it inside its literal, so a'b becomes 'a''b'. expireDate gets a 0x prefix,
                    // so it is written as a hexadecimal literal and must already consist of hex
                    // digits. isCombo becomes 1 or 0, and CREATE_DATE is DateTime.Now.Ticks.
                    sqlList.Add(string.Format("insert into TUNNEL_PRI(WI,TUNNEL_ID,PWD,CARDNO,FINGERID,EXPIRE_DATE,VERIFY_TYPE,UNLOCK_TYPE,TUNNEL_SCHEDULE_ID,TUNNEL_HOLIDAY_ID,ISCOMBO,admin_number,CREATE_DATE) values({0},{1},'{2}',{3},{4},{5},{6},{7},{8},{9},{10},{11},{12})",
                       item.wi,
                         tunnelId,
                        (item.password ?? string.Empty).Replace("'", "''"),
                        item.cardNo,
                        item.fingerCrc,
                        "0x" + item.expireDate,
                       item.verifyType,
                       item.unlockType,
                        sid,
                       holidayId,
                        item.isCombo?1:0,
                       item.adminNumber,
                       DateTime.Now.Ticks));
                }
                return DataBaseRequestHandleCenter.Instance.ExecuteBatch(sqlList);          
        }

        /// <summary>
        ///     通过通道获取通道权限
        /// </summary>
        /// <param name="tunnelId"></param>
        /// <returns></returns>
        public List<PriInfo> loadListByTunnelId(int tunnelId)
        {
            // Schedule and holiday use left joins, so privileges without them still appear with
            // those columns null. The inner join on EMPLOYEE drops any privilege whose WI has no
            // employee row. Results are sorted by ADMIN_NUMBER, highest first.
            var dt = DataBaseRequestHandleCenter.Instance.localRequestDataTable(string.Format("select * from TUNNEL_PRI left join TUNNEL_SCHEDULE on TUNNEL_PRI.TUNNEL_SCHEDULE_ID=TUNNEL_SCHEDULE.SCHEDULE_ID left join TUNNEL_HOLIDAY on TUNNEL_HOLIDAY.HOLIDAY_ID=tunnel_PRI.TUNNEL_HOLIDAY_ID  join EMPLOYEE ON EMPLOYEE.WI=tunnel_PRI.WI where TUNNEL_PRI.TUNNEL_ID={0} order by ADMIN_NUMBER desc ", tunnelId));
            return dt.list<PriInfo>();
        }

        /// <summary>
        ///     通过priId通道获取通道权限
        /// </summary>
        /// <param name="priId"></param>
        /// <returns></returns>
        public PriInfo loadPriInfoByPriId(int priId)
        {
            var dt = DataBaseRequestHandleCenter.Instance.localRequestDataTable(string.Format("select * from TUNNEL_PRI left join TUNNEL_SCHEDULE on TUNNEL_PRI.TUNNEL_SCHEDULE_ID=TUNNEL_SCHEDULE.SCHEDULE_ID left join TUNNEL_HOLIDAY on TUNNEL_HOLIDAY.HOLIDAY_ID=tunnel_PRI.TUNNEL_HOLIDAY_ID  join EMPLOYEE ON EMPLOYEE.WI=tunnel_PRI.WI where TUNNEL_PRI.PRI_ID={0}  ", priId));
            // Returns null when the table is null or empty; if several rows come back, only the
            // first is used.
            if (dt == null || dt.Rows.Count < 1)
            {
                return null;
            }
            return dt.list<PriInfo>()[0];
        }

        /// <summary>
        ///     通过tunnel删除权限
        /// </summary>
        public void deleteByTunnel(int tunnelId)
        {
            // Removes every privilege row of the tunnel, and the result of localRequestOk is
            // discarded.
            DataBaseRequestHandleCenter.Instance.localRequestOk(string.Format("delete from TUNNEL_PRI where TUNNEL_ID={0} ", tunnelId));
        }

        /// <summary>
        ///     通过wi获取通道权限
        /// </summary>
        /// <param name="wi"></param>
        /// <returns></returns>
        public List<PriInfo> loadListByWI(int wi)
        {
            // Same join as the tunnel loads, filtered only by WI and unsorted, so one employee's
            // privileges across all tunnels come back.
            var dt = DataBaseRequestHandleCenter.Instance.localRequestDataTable(string.Format("select * from TUNNEL_PRI left join TUNNEL_SCHEDULE on TUNNEL_PRI.TUNNEL_SCHEDULE_ID=TUNNEL_SCHEDULE.SCHEDULE_ID left join TUNNEL_HOLIDAY on TUNNEL_HOLIDAY.HOLIDAY_ID=tunnel_PRI.TUNNEL_HOLIDAY_ID  join EMPLOYEE ON EMPLOYEE.WI=tunnel_PRI.WI where TUNNEL_PRI.WI={0}  ", wi));
            return dt.list<PriInfo>();
        }

        /// <summary>
        ///     通过tunnel,wi获取通道权限
        /// </summary>
        public List<PriInfo> getPriInfoByTunnelIdAndWi(int wi, int tunnelId)
        {
            // If either id is zero or below, the method returns null instead of an empty list, so
            // callers have to check for null.
            if (wi > 0 && tunnelId > 0)
            {
                var dt = DataBaseRequestHandleCenter.Instance.localRequestDataTable(string.Format("select * from TUNNEL_PRI left join TUNNEL_SCHEDULE on TUNNEL_PRI.TUNNEL_SCHEDULE_ID=TUNNEL_SCHEDULE.SCHEDULE_ID left join TUNNEL_HOLIDAY on TUNNEL_HOLIDAY.HOLIDAY_ID=tunnel_PRI.TUNNEL_HOLIDAY_ID  join EMPLOYEE ON EMPLOYEE.WI=tunnel_PRI.WI where TUNNEL_PRI.TUNNEL_ID={0} and TUNNEL_PRI.WI={1}  ", tunnelId,wi));
                return dt.list<PriInfo>();
            }
            return null;
            
        }

        /// <summary>
        ///     通过listWI通道权限
        /// </summary>
        /// <param name="listWI"></param>
        /// <returns></returns>
        public List<PriInfo> loadListByListWI(List<int> listWI)
        {
            if (listWI != null && listWI.Count > 0)
            {
                // The ids are joined with commas into an IN list, so [3, 7, 9] gives in(3,7,9). A
                // null or empty list returns null rather than running an empty in().
                var listWIStr = string.Join(",", listWI);
                var dt = DataBaseRequestHandleCenter.Instance.localRequestDataTable(string.Format("select * from TUNNEL_PRI left join TUNNEL_SCHEDULE on TUNNEL_PRI.TUNNEL_SCHEDULE_ID=TUNNEL_SCHEDULE.SCHEDULE_ID left join TUNNEL_HOLIDAY on TUNNEL_HOLIDAY.HOLIDAY_ID=tunnel_PRI.TUNNEL_HOLIDAY_ID  join EMPLOYEE ON EMPLOYEE.WI=tunnel_PRI.WI where TUNNEL_PRI.WI in({0})  ", listWIStr));
                return dt.list<PriInfo>();
            }
            return null;
        }

        /// <summary>
        ///     通过tunnelId读出全部权限
        /// </summary>
        /// <param name="tunnelId"></param>
        /// <param name="additional"></param>
        /// <returns></returns>
        public List<PriInfo> loadListByTunnelId(int tunnelId,string additional)
        {
            // additional is inserted as is between the tunnel filter and ORDER BY, so it has to
            // start with a connective, for example " and TUNNEL_PRI.PRI_MODIFIED=1".
            var dt = DataBaseRequestHandleCenter.Instance.localRequestDataTable(string.Format("select * from TUNNEL_PRI left join TUNNEL_SCHEDULE on TUNNEL_PRI.TUNNEL_SCHEDULE_ID=TUNNEL_SCHEDULE.SCHEDULE_ID left join TUNNEL_HOLIDAY on TUNNEL_HOLIDAY.HOLIDAY_ID=tunnel_PRI.TUNNEL_HOLIDAY_ID  join EMPLOYEE ON EMPLOYEE.WI=tunnel_PRI.WI where TUNNEL_PRI.TUNNEL_ID={0} {1} order by ADMIN_NUMBER desc ", tunnelId, additional));
            return dt.list<PriInfo>();
        }

        // 插入时设置标志
        public bool updatePriModifiedSign(int tunnelId, int modified)
        {
            // Sets PRI_MODIFIED on every privilege of the tunnel at once, not on a single row, and
            // stamps UPDATE_DATE with the current ticks.
            return  DataBaseRequestHandleCenter.Instance.localRequestOk(string.Format("update TUNNEL_PRI set PRI_MODIFIED={1}, UPDATE_DATE={2}  where  TUNNEL_ID={0}", tunnelId, modified, DateTime.Now.Ticks));
        }

        // 插入时设置管理标志
        public bool updateAdminNumberSign(int priId, int sign)
        {
            // Keyed by PRI_ID, so only one privilege changes. ADMIN_NUMBER is also the sort key of
            // the tunnel loads.
            return DataBaseRequestHandleCenter.Instance.localRequestOk(string.Format("update TUNNEL_PRI set ADMIN_NUMBER={1}, UPDATE_DATE={2}  where  PRI_ID={0}", priId, sign, DateTime.Now.Ticks));
        }

        // 插入时设置权限来源
        public bool updateAuthorityFromSign(int priId, int sign)
        {
            // Writes only AUTHORITY_FROM for the given PRI_ID and leaves UPDATE_DATE as it was.
            return DataBaseRequestHandleCenter.Instance.localRequestOk(string.Format("update TUNNEL_PRI set AUTHORITY_FROM={1}  where  PRI_ID={0}", priId, sign));
        }

        // 指纹指纹更新
        public bool updatePriModifiedAndAuthorityFromSign(int priId, int fingerModitySign, int priModifySign,uint fingerId)
        {
            // The arguments map in order: fingerModitySign goes to AUTHORITY_FROM, priModifySign
            // to PRI_MODIFIED and fingerId to FINGERID. Swapping the first two would write each
            // flag into the other's column.
            return DataBaseRequestHandleCenter.Instance.localRequestOk(string.Format("update TUNNEL_PRI set AUTHORITY_FROM={1}, PRI_MODIFIED={2}, FINGERID={3}, UPDATE_DATE={4}  where  PRI_ID={0}", priId, fingerModitySign, priModifySign,fingerId, DateTime.Now.Ticks));
        }
    }
}
