/*
 * Looks up, creates and updates employee rows keyed by card ID and finger ID. fillEmployeeDic
 * builds in-memory card and finger dictionaries from the employee table. The two
 * getEmployeeByCardIdOrFingerId overloads search those dictionaries; when they find a card or
 * finger not yet bound, they attach it to the matched employee in the dictionary, on the object
 * and in the database through updateDeviceEmployee. The PriInfo overload also logs a conflict row
 * through NewAccessExceptionService when a known card arrives with a different finger. The
 * remaining methods query by card and finger, or insert a new employee with the lowest free wi.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using SysaniaCommon;
using ZenteRia.NewAccess.Model;
using NormeTec;

namespace ZenteRia.NewAccess.Service
{
    public class AccessEmployeeService
    {
        /// <summary>
        /// 私有构造
        /// </summary>
        private AccessEmployeeService()
        {
            
        }

        /// <summary>
        /// 单例
        /// </summary>
        public static readonly AccessEmployeeService Instance = new AccessEmployeeService();
        
        /// <summary>
        /// 获取所有员工对象  并将它们关联 <CardID,Employee>  <FingerId,Employee>
        /// </summary>
        /// <param name="cardDic"></param>
        /// <param name="fingerDic"></param>
        public void fillEmployeeDic(Dictionary<uint, Employee> cardDic, Dictionary<uint, Employee> fingerDic)
        {
            // Does nothing unless both dictionaries are given. Zero IDs are skipped, and when two
            // employees share an ID, the first row read keeps it.
            if (cardDic != null && fingerDic != null)
            {
                var list = DataBaseRequestHandleCenter.Instance.localRequestDataTable("select * from employee").list<Employee>();
                foreach (var employee in list)
                {
                    if (employee.cardId != 0 && !cardDic.ContainsKey(employee.cardId))
                    {
                        cardDic.Add(employee.cardId, employee);
                    }
                    if (employee.fingerId != 0 && !fingerDic.ContainsKey(employee.fingerId))
                    {
                        fingerDic.Add(employee.fingerId, employee);
                    }

                }
            }
        }
        /// <summary>
        /// 根据 wi 获取对应的员工对象
        /// </summary>
        /// <param name="wi"></param>
        /// <returns></returns>
        public Employee getEmployeeByWi(int wi)
        {
            return DataBaseRequestHandleCenter.Instance.localRequestDataTable(string.Format("select * from employee where wi={0}", wi)).get<Employee>();
        }
        /// <summary>
        /// 从对象列表中 查询出对应的对象 并配对
        /// </summary>
        /// <param name="cardId"></param>
        /// <param name="fingerId"></param>
        /// <param name="cardDic"></param>
        /// <param name="fingerDic"></param>
        /// <returns></returns>
        public Employee getEmployeeByCardIdOrFingerId(uint cardId, uint fingerId, Dictionary<uint, Employee> cardDic, Dictionary<uint, Employee> fingerDic)
        {
            // A card match wins over a finger match. A finger ID not yet known is attached to the
            // card holder, if the holder has none yet, and saved to the database.
            if (cardId > 0 && cardDic.ContainsKey(cardId))
            {
                var st = cardDic[cardId];
                // Binds the finger only if no one holds it and the employee has none. The
                // dictionary, the Employee object and the database row are all updated.
                if (fingerId > 0 && !fingerDic.ContainsKey(fingerId) && st.fingerId < 1)
                {
                    st.fingerId = fingerId;
                    fingerDic.Add(fingerId, st);

                    // The update writes both the card and finger columns, so it carries the
                    // employee's full current pair.
                    var priInfo = new PriInfo();
                    priInfo.wi = st.wi;
                    priInfo.cardNo = st.cardId;
                    priInfo.fingerCrc = st.fingerId;

                    updateDeviceEmployee(priInfo);
                }
                return st;
            }

            if (fingerId > 0 && fingerDic.ContainsKey(fingerId))
            {
                var st = fingerDic[fingerId];
                // This branch does not check the employee's current card, so an existing card ID
                // is replaced on the object and in the database, while its old key stays in
                // cardDic.
                if (cardId > 0 && !cardDic.ContainsKey(cardId))
                {
                    st.cardId = cardId;
                    cardDic.Add(cardId, st);

                    var priInfo = new PriInfo();
                    priInfo.wi = st.wi;
                    priInfo.cardNo = st.cardId;
                    priInfo.fingerCrc = st.fingerId;

                    updateDeviceEmployee(priInfo);
                }
                return st;
            }

            return null;
        }

        /// <summary>
        /// 动态计算获取具体指挥相关的对象
        /// </summary>
        /// <param name="priInfo"></param>
        /// <param name="cardDic"></param>
        /// <param name="fingerDic"></param>
        /// <param name="deviceId"></param>
        /// <param name="devName"></param>
        /// <returns></returns>
        public Employee getEmployeeByCardIdOrFingerId(PriInfo priInfo, Dictionary<uint, Employee> cardDic, Dictionary<uint, Employee> fingerDic, ulong deviceId, string devName)
        {
            if (priInfo.cardNo > 0 && cardDic.ContainsKey(priInfo.cardNo))
            {
                var employee = cardDic[priInfo.cardNo];
                // A finger is attached only if the employee has none yet (fingerId < 1). If the
                // employee already has a finger and the device sends a different one, an exception
                // row is logged.
                if (priInfo.fingerCrc > 0 && !fingerDic.ContainsKey(priInfo.fingerCrc) && employee.fingerId < 1)
                {
                    employee.fingerId = priInfo.fingerCrc;
                    fingerDic.Add(priInfo.fingerCrc, employee);
                    // updateDeviceEmployee matches by wi, so priInfo is stamped with the
                    // employee's wi before it is reused as the update record. Its cardNo and
                    // fingerCrc already hold the pair to store.
                    priInfo.wi = employee.wi; 
                    updateDeviceEmployee(priInfo);
                }
                else if(employee.fingerId > 0 && priInfo.fingerCrc > 0 && employee.fingerId != priInfo.fingerCrc)
                {
                    addExceptionRecord(employee, priInfo ,deviceId, devName);
                }

                return employee;
            }

            if (priInfo.fingerCrc > 0 && fingerDic.ContainsKey(priInfo.fingerCrc))
            {
                var employee = fingerDic[priInfo.fingerCrc];
                // As in the other overload, a new card replaces any card the employee already has,
                // and no exception row is logged on this path.
                if (priInfo.cardNo > 0 && !cardDic.ContainsKey(priInfo.cardNo))
                {
                    employee.cardId = priInfo.cardNo;
                    cardDic.Add(priInfo.cardNo, employee);
                    priInfo.wi = employee.wi;
                    updateDeviceEmployee(priInfo);
                }
                return employee;
            }

            return null;
        }


        /// <summary>
        /// Fills a NewAccessExceptionInfo with the device, the tunnel and a message naming the
        /// card, its employee, the stored finger and the uploaded one. It then saves the record to
        /// the current exception table.
        /// </summary>
        public void addExceptionRecord(Employee employee, PriInfo priInfo, ulong deviceId, string devName)
        {
            var ex = new NewAccessExceptionInfo();
            ex.exDevSid = deviceId;
            ex.exTunnelId = priInfo.tunnelId;
            ex.exTunnelIndex = priInfo.tunnelIndex;
            ex.exInfo = string.Format("设备同步权限异常：{0} 通道索引：{1} 上传个人权限时发生异常；\n 卡号：{2} 对应的人员编号：{3} 已存在指纹：{4}。\n 但通道上传的指纹为：{5}。",
                    devName, priInfo.tunnelIndex, priInfo.cardNo.ToString(), employee.wi, employee.fingerId, priInfo.fingerCrc);
            ex.exStandby = "本设备IC卡 专人专用。离职人员的卡号重用 需要先删除该离职人员  或者 清除人员的卡号绑定。然后再进行卡号重新绑定";

            NewAccessExceptionService.Instance.addException(ex);

        }
        /// <summary>
        /// 获得当前条数+1条数据的EMP_ID
        /// </summary>
        /// <returns></returns>
        public int getEmpId()
        {
            // Returns the smallest wi, counting up from 1, that breaks a contiguous run. With wi
            // values 5, 3, 2 and 1, the walk matches 1, 2 and 3, fails at 5 and returns 4. An
            // empty table returns 1.
            int id = 1;
            DataTable dt = DataBaseRequestHandleCenter.Instance.localRequestDataTable("SELECT  wi FROM employee  ORDER BY wi desc");

            List<int> list = new List<int>();
            if (dt.Rows.Count > 0)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    list.Add(dr.intValue("wi"));
                }
            }
            // The query sorts descending, so walking from the end visits the values in ascending
            // order.
            for (var i = list.Count - 1; i >= 0; i--)
            {
                if (list[i] != id)
                {
                    break;
                }
                id++;
            }
            return id;
        }

        /// <summary>
        /// 根据传入进来的卡和指纹查询员工的卡号和指纹是否相同
        /// </summary>
        /// <param name="cardId"></param> > 0
        /// <param name="fingerID"></param> ！=0
        /// <returns></returns>
        public List<Employee> selectByCardOrFingerId(UInt32 cardId, UInt32 fingerID)
        {
            // Matches on either ID when both are given, otherwise on the one that is nonzero.
            // Returns null when both are zero, and an empty list when nothing matches.
            string sql = "";
            if (cardId > 0 && fingerID > 0)
            {
                sql = string.Format("SELECT * FROM employee where CARDID = {0} or FINGERID={1} ORDER BY wi desc", cardId, fingerID);
            }
            else if (cardId > 0)
            {
                sql = string.Format("SELECT  * FROM employee where CARDID = {0} ORDER BY wi desc", cardId);
            }
            else if (fingerID > 0)
            {
                sql = string.Format("SELECT * FROM employee where FINGERID={0} ORDER BY wi desc", fingerID);
            }
            if (!string.IsNullOrWhiteSpace(sql))
            {
                var dt = DataBaseRequestHandleCenter.Instance.localRequestDataTable(sql);
                var result = new List<Employee>();
                if (dt.Rows.Count > 0)
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        var emp = new Employee();
                        emp.fillData(dr);
                        result.Add(emp);
                    }
                }
                return result;
            }
            return null;
        }

        /// <summary>
        /// 根据卡号和指纹查询人员列表
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public List<Employee> selectEmpListByCardIdAndFingerId(List<byte[]> data)
        {
            var result = new List<Employee>();
            string alSql = "";
            // Each 8-byte entry becomes one (CARDID and FINGERID) condition, and the conditions
            // are joined with or. An empty input list skips the query and returns an empty list.
            foreach (var d in data)
            {
                alSql = alSql + cardAndFingerWhere(d) + " or ";
            }
            if (!string.IsNullOrWhiteSpace(alSql))
            {
                alSql = alSql.Substring(0, alSql.Length - " or ".Length);
                string sql = string.Format("SELECT * FROM employee where {0} ORDER BY wi desc", alSql);
                var dt = DataBaseRequestHandleCenter.Instance.localRequestDataTable(sql);
                if (dt.Rows.Count > 0)
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        var emp = new Employee();
                        emp.fillData(dr);
                        result.Add(emp);
                    }
                }
            }

            return result;
        }
        /// <summary>
        /// 封装查询人员的where条件
        /// </summary>
        /// <param name="empCardAndFingerInfo"></param>
        /// <returns></returns>
        public string cardAndFingerWhere(byte[] empCardAndFingerInfo)
        {
            string sql = "";
            // Input that is null or not exactly 8 bytes yields an empty string.
            if (empCardAndFingerInfo != null && empCardAndFingerInfo.Length == 8)
            {
                // On a little-endian machine, reversing and then reading with BitConverter takes
                // bytes 0 to 3 as a big-endian card ID and bytes 4 to 7 as a big-endian finger ID.
                // For example, 00 00 00 0A 00 00 00 14 gives card 10 and finger 20.
                byte[] back = empCardAndFingerInfo.Reverse().ToArray();
                UInt32 cardid = BitConverter.ToUInt32(back, 4);
                UInt32 fingerID = BitConverter.ToUInt32(back, 0);
                sql = string.Format("(CARDID = {0} and FINGERID={1})", cardid, fingerID);
            }
            return sql;
        }

        /// <summary>
        /// 增加员工根据设备
        /// </summary>
        /// <param name="pri"></param>
        /// <returns></returns>
        public int AddDeviceEmployee(PriInfo pri)
        {
            // The new wi comes from getEmpId. The name is quote-escaped, and CREATE_DATE stores
            // DateTime.Now.Ticks.
            int empId = getEmpId();
            var sql = string.Format("insert into employee(nm,CARDID,FINGERID,wi,CREATE_DATE) values('{0}',{1},{2},{3},{4})",
                NewAccessExceptionService.escapeSql(pri.name), pri.cardNo, pri.fingerCrc, empId, DateTime.Now.Ticks);
            var rs = DataBaseRequestHandleCenter.Instance.localRequestOk(sql);
            if (rs)
            {
                return empId;
            }
            else
            {
                // A failed insert returns 1 rather than a separate error value.
                return 1;
            }
        }

        /// <summary>
        /// 根据Wi编号修改员工的卡号和指纹
        /// </summary>
        /// <param name="priInfo"></param>
        /// <returns></returns>
        public bool updateDeviceEmployee(PriInfo priInfo)
        {
            bool res = false;
            if (priInfo != null)
            {
                // Both columns are overwritten for the row with this wi, and UPDATE_DATE is set to
                // DateTime.Now.Ticks. A null priInfo returns false without running a query.
                string cmd = string.Format("UPDATE EMPLOYEE a SET a.CARDID = {0}, a.FINGERID = {1}, a.UPDATE_DATE={3} where a.WI = {2}",
                    priInfo.cardNo, priInfo.fingerCrc, priInfo.wi, DateTime.Now.Ticks);
                res = DataBaseRequestHandleCenter.Instance.localRequestOk(cmd);
            }
            return res;
        }
    }
}
