/*
 * Reads and writes rows of USR_DEVICE_PRIVILEGE, which pair a user id with a device id and a
 * state, through one shared instance. Each method formats its SQL and hands it to the local
 * database handler. The add and delete methods return that handler's success flag.
 */
using SysaniaCommon;
using ZenteRia.NewAccess.Model;
using System;
using System.Collections.Generic;
using NormeTec;

namespace ZenteRia.NewAccess.Service
{
    /// <summary>
    /// 门禁人员编辑设备权限
    /// </summary>
    public class UsrDevicePrivilegeService
    {
        public static readonly UsrDevicePrivilegeService Instance = new UsrDevicePrivilegeService();
        private UsrDevicePrivilegeService()
        {

        }

        /// <summary>
        /// 加载所有的人员的权限信息
        /// </summary>
        /// <returns></returns>
        public List<UsrDevicePrivilegeInfo> loadAll()
        {
            String readTSQL = String.Format("SELECT * FROM USR_DEVICE_PRIVILEGE");

            return DataBaseRequestHandleCenter.Instance.localRequestDataTable(readTSQL).list<UsrDevicePrivilegeInfo>();
        }

        /// <summary>
        /// 加载某个人员的设备权限信息。
        /// </summary>
        /// <param name="usrId"></param>
        /// <returns></returns>
        public List<UsrDevicePrivilegeInfo> loadUsrDevicePriByUsrID(int usrId)
        {
            String readTSQL = String.Format("SELECT * FROM USR_DEVICE_PRIVILEGE WHERE USRID={0}",usrId);

            return DataBaseRequestHandleCenter.Instance.localRequestDataTable(readTSQL).list<UsrDevicePrivilegeInfo>();
        }

        /// <summary>
        /// 新增一条记录
        /// </summary>
        /// <param name="udPriInfo"></param>
        /// <returns></returns>
        public Boolean addUsrDevicePri(UsrDevicePrivilegeInfo udPriInfo)
        {
            // Only ui, di and state are written; UDI is not set here, so the value delUsrDevicePri
            // needs comes from rows loaded from the table.
            String insertTSQL = String.Format("INSERT INTO USR_DEVICE_PRIVILEGE (USRID, DI, STATE)VALUES ({0},{1}, {2});", udPriInfo.ui, udPriInfo.di, udPriInfo.state);
            return DataBaseRequestHandleCenter.Instance.localRequestOk(insertTSQL);
        }
        /// <summary>
        /// 删除一条记录
        /// </summary>
        /// <param name="udPriInfo"></param>
        /// <returns></returns>
        public Boolean delUsrDevicePri(UsrDevicePrivilegeInfo udPriInfo)
        {
            // Only udi selects the row; the other fields of the passed object are ignored.
            String deleteTSQL = String.Format("DELETE FROM USR_DEVICE_PRIVILEGE a WHERE a.UDI = {0};", udPriInfo.udi);

            return DataBaseRequestHandleCenter.Instance.localRequestOk(deleteTSQL);
        }

    }
}
