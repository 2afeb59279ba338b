/*
 * Turns a tunnel's combination-unlock rules into TUNNEL_COMBO rows and reads them back. AddCombo
 * first loads every employee into card and finger dictionaries, and loads the tunnel's schedules
 * and holidays keyed by index. It then resolves each rule's 64-bit member values to employees
 * through getEmployee, which splits each value into a card ID and a finger ID and hands them to
 * AccessEmployeeService. All insert statements for the list are sent together in one ExecuteBatch
 * call, whose result is returned. deleteByTunnel and list work directly on the table by tunnel ID.
 */
using System;
using System.Collections.Generic;
using System.Text;
using SysaniaCommon.Text;
using NormeTec;
using System.Data;
using SysaniaCommon;
using ZenteRia.NewAccess.Model;

namespace ZenteRia.NewAccess.Service
{
    /// <summary>
    /// 组合开门
    /// </summary>
    public class AccessComboService
    {
        /// <summary>
        /// 私有构造
        /// </summary>
        private AccessComboService()
        {

        }

        /// <summary>
        /// 单例
        /// </summary>
        public static readonly AccessComboService Instance = new AccessComboService();

        /// <summary>
        /// 添加所有组合规则
        /// </summary>
        /// <param name="tunnelId"></param>
        /// <param name="list"></param>
        /// <returns></returns>
        public bool AddCombo(int tunnelId, List<ComboInfo> list)
        {
            // Both dictionaries are filled once and shared by every lookup below. A lookup can
            // bind a new card or finger to an employee, and later rules in the same call then see
            // that binding.
            Dictionary<uint, Employee> cardDic = new Dictionary<uint, Employee>();
            Dictionary<uint, Employee> fingerDic = new Dictionary<uint, Employee>();
            AccessEmployeeService.Instance.fillEmployeeDic(cardDic, fingerDic);

            List<string> sqlList = new List<string>();


            var holidays = AccessHolidayService.Instance.holidayDic(tunnelId);
            var schedules = AccessScheduleService.Instance.scheduleDic(tunnelId);

            foreach (var c in list)
            {
                StringBuilder sb1 = new StringBuilder();
                // Members with no matching employee are dropped silently. Each match adds its wi
                // plus a trailing comma, so employees 3 and 7 give "3,7,".
                foreach (var s in c.combo1)
                {
                    Employee emp = getEmployee((long) s, cardDic, fingerDic);
                    if (emp != null)
                    {
                        sb1.Append(string.Format("{0},", emp.wi));
                    }
                }
                StringBuilder sb2 = new StringBuilder();
                foreach (var s in c.combo2)
                {
                    Employee emp = getEmployee((long) s, cardDic, fingerDic);
                    if (emp != null)
                    {
                        sb2.Append(string.Format("{0},", emp.wi));
                    }
                }

                StringBuilder sb3 = new StringBuilder();
                // Unlike the two groups above, this group stores the raw 64-bit value as the hex
                // of its BitConverter bytes, but still only for values that resolve to an
                // employee.
                foreach (var s in c.comboFix)
                {
                    Employee emp = getEmployee((long) s, cardDic, fingerDic);
                    if (emp != null)
                    {
                        sb3.Append(string.Format("{0},", TextUtils.ByteArrayToHexString(BitConverter.GetBytes(s))));
                    }
                }

                // These stay the literal text null, so the insert writes SQL NULL when the rule's
                // index has no schedule or holiday row for this tunnel.
                var newSchduleStr = "null";
                var newHolidayStr = "null";

                if (schedules.ContainsKey(c.scheduleIndex))
                {
                    // The resolved database IDs are also written back into the caller's ComboInfo
                    // objects.
                    c.schudeleId = schedules[c.scheduleIndex].id;
                    newSchduleStr = c.schudeleId.ToString();
                }
                if (holidays.ContainsKey(c.holidayIndex))
                {
                    c.holidayId = holidays[c.holidayIndex].id;
                    newHolidayStr = c.holidayId.ToString();
                }

                string cmd = string.Format("insert into TUNNEL_COMBO(TUNNEL_ID,COMBO_COUNT,COMBO_TYPE,COMBO1,COMBO2,COMBOFIX,UNLOCK_TYPE,TUNNEL_SCHEDULE_ID,TUNNEL_HOLIDAY_ID) " +
                                           "values({0},{1},{2},'{3}','{4}','{5}',{6},{7},{8})",
                    tunnelId, c.comboCount, c.comboType, sb1.ToString(), sb2.ToString(), sb3.ToString(), c.unlockType, newSchduleStr, newHolidayStr);
                    
                sqlList.Add(cmd);
            }

            return DataBaseRequestHandleCenter.Instance.ExecuteBatch(sqlList);
        }


        /// <summary>
        /// 从字典类中查询对应的员工
        /// </summary>
        /// <param name="id"></param>
        /// <param name="cardDic"></param>
        /// <param name="fingerDic"></param>
        /// <returns></returns>
        private Employee getEmployee(long id, Dictionary<uint, Employee> cardDic, Dictionary<uint, Employee> fingerDic)
        {
            // Bytes 0 to 3 of the BitConverter output are read as the card ID and bytes 4 to 7 as
            // the finger ID, both through BitConverterExtend.
            byte[] eb = BitConverter.GetBytes(id);
            //后4字节为 卡号
            uint cardId = BitConverterExtend.ToUInt32_ByNetworkBytes(eb, 0);
            //前4字节为 指纹
            uint fingerId = BitConverterExtend.ToUInt32_ByNetworkBytes(eb, 4);

            // This call can change the employee and update the database when it meets a card or
            // finger not yet bound.
            return AccessEmployeeService.Instance.getEmployeeByCardIdOrFingerId(cardId,fingerId,cardDic,fingerDic );
        }

        /// <summary>
        /// 根据门
        /// </summary>
        /// <param name="tunnelId"></param>
        public void deleteByTunnel(int tunnelId)
        {
            // The delete is sent through the data-table request, and its result is not checked.
            DataBaseRequestHandleCenter.Instance.localRequestDataTable(
                string.Format("delete from TUNNEL_COMBO where TUNNEL_ID={0} ",
                    tunnelId));
        }

        /// <summary>
        /// 根据tunnelId 列出当前门的所有组合规则
        /// </summary>
        /// <param name="tunnelId"></param>
        /// <returns></returns>
        public List<ComboInfo> list(int tunnelId)
        {
            // The left joins keep combos whose schedule or holiday ID is null or unmatched, and
            // the joined schedule and holiday columns arrive in the same rows for the ComboInfo
            // mapping.
            return SysaniaCommon.DataTableExtension.list<ComboInfo>(DataBaseRequestHandleCenter.Instance.localRequestDataTable(string.Format("select * from  TUNNEL_COMBO  left join TUNNEL_SCHEDULE on TUNNEL_COMBO.TUNNEL_SCHEDULE_ID=TUNNEL_SCHEDULE.SCHEDULE_ID left join TUNNEL_HOLIDAY on TUNNEL_HOLIDAY.HOLIDAY_ID=TUNNEL_COMBO.TUNNEL_HOLIDAY_ID  where TUNNEL_COMBO.TUNNEL_ID={0} ", tunnelId)));
        }
    }
}
