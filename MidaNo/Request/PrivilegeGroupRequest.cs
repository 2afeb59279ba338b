/*
 * Builds multi-card combination records (MULTICARD), sends them to access devices and checks the
 * device's replies against the database. The base PrivilegeGroupRequest reads a group from
 * priGroup and its members from groups. SendPriGroupRequest instead sends the staging table
 * t_priGroup in batches. The delete and update variants also remove the staged row for their group
 * number. Card ids are shifted by SysaniaServerInfo.FingerID in one direction or the other,
 * depending on id type and on whether the device is a 4G device. specail records that a shift
 * happened, so getMutlInfo can undo it on values read back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
namespace MidaNo.Request
{
    /// <summary>
    /// 插入历史组合
    /// </summary>
    public class InsertPrivilegeGroupRequest : PrivilegeGroupRequest
    {
        /// <summary>
        /// Uses the base SendRequest unchanged; only the group number and the request name differ.
        /// </summary>
        public InsertPrivilegeGroupRequest(DeviceBase device,byte id) : base(device) { CurrentID = id; }

        public override string RequestName
        {
            get
            {
                return "插入组合权限";
            }
        }
    }

    /// <summary>
    /// 删除历史组合请求
    /// </summary>
    public class DeletePrivilegeGroupRequest:PrivilegeGroupRequest
    {
        public DeletePrivilegeGroupRequest(DeviceBase device,byte id) : base(device) {CurrentID = id;}

        public override string RequestName
        {
            get
            {
                return "权限组合权限";
            }
        }

        /// <summary>
        /// 发送删除权限组合请求
        /// </summary>
        /// <param name="buffer"></param>
        /// <returns></returns>
        public override int SendRequest(byte[] buffer)
        {
            // The group's slot is overwritten with an empty, disabled record (Usable 0, all cards
            // -1) rather than removed.
            MULTICARD mult = getInValidGroup(CurrentID);
            sendBackLength = ImportDll.SendMultiCard(buffer, 1, ref mult);
            // The staged row is deleted right after the send call, whatever length the call
            // returned.
            localDataBase.localRequestOk(string.Format("delete from  t_priGroup where di={0} and mi={1}", controller.di, CurrentID), null);
            return sendBackLength;
        }

        public override bool handlePrigroup(MULTICARD info)
        {
            // Only a reply with Usable 0 confirms the slot was disabled.
            if (info.Usable == 0)
                return true;
            return false;
        }
    }

    /// <summary>
    /// 下发组合通道
    /// </summary>
    public class SendPriGroupRequest : PrivilegeGroupRequest
    {
        /// <summary>
        /// Batch size, set again on each SendRequest: 1 for a 4G device and 32 otherwise.
        /// </summary>
        int MaxSend = 1;
        public SendPriGroupRequest(DeviceBase device) : base(device) { }

        public override string RequestName
        {
            get
            {
                return "下发组合权限";
            }
        }

        public override int SendRequest(byte[] buffer)
        {
             if (accessDev is FourGAccessDevice)
                    MaxSend = 1;
            else
            {
                MaxSend = 32;
            }
                // All staged rows for this device are read, but only the first MaxSend are packed.
                // Rows are not deleted here; handlePrigroup removes each row once the device
                // echoes it back.
                DataTable dtPrivilege = localDataBase.localRequestDataTable(string.Format("select * from t_priGroup where di={0}  ", controller.di ), null);
                if (dtPrivilege != null && dtPrivilege.Rows.Count > 0)
                {
                    List<MULTICARD> combo = new List<MULTICARD>();
                    int i = 0;
                    for (; i < dtPrivilege.Rows.Count && i < MaxSend; i++)
                    {
                        combo.Add(getPrivilegeGroupFromTempDatabase(dtPrivilege.Rows[i]));
                    }
                    // After the loop, i equals the smaller of the row count and MaxSend. For
                    // example, 40 rows on a non-4G device send 32 records in one call.
                    if (i > 0)
                sendBackLength = ImportDll.SendMultiCardGroup(buffer, i, combo.ToArray());
            // When rows remain beyond the batch, a new request is queued for them. It reads
            // t_priGroup again, so it sees whatever the replies have not yet removed.
            if (dtPrivilege.Rows.Count > MaxSend)
                    {
                        controller.InsertRequest(new SendPriGroupRequest(accessDev));
                    }
                }
            return sendBackLength;
        }

        public override bool handlePrigroup(MULTICARD info)
        {
            // A reply for a group with no staged row counts as success.
            bool result = true;
            DataTable dtPrivilege = localDataBase.localRequestDataTable(string.Format("select * from t_priGroup where di={0} and mi={1} ", controller.di, info.Num), null);
            if (dtPrivilege != null && dtPrivilege.Rows.Count > 0)
            {
                MULTICARD temp = getPrivilegeGroupFromTempDatabase(dtPrivilege.Rows[0]);
                // The staged row is dropped only when the reply matches it, including its Usable
                // flag; otherwise it stays in t_priGroup and the reply is reported as failed.
                if (temp.Equals(info)&&info.Usable==temp.Usable)
                {
                    localDataBase.localRequestDataTable(string.Format("delete from t_priGroup where di={0} and mi={1} ", controller.di, info.Num), null);
                }
                else
                    result = false;
            }
            return result;
        }
    }

    /// <summary>
    /// 更新历史组合
    /// </summary>
    public class UpdatePrivilegeGroupRequest : PrivilegeGroupRequest
    {
        public UpdatePrivilegeGroupRequest(DeviceBase device,byte id) : base(device) { CurrentID = id; }

        public override string RequestName
        {
            get
            {
                return "更新组合权限";
            }
        }

        /// <summary>
        /// 先删除临时记录再发送更新的命令
        /// </summary>
        /// <param name="buffer"></param>
        /// <returns></returns>
        public override int SendRequest(byte[] buffer)
        {
            // The staged row for this group number is removed first; the group is then rebuilt
            // from priGroup and groups and sent by the base method.
            localDataBase.localRequestOk(string.Format("delete from  t_priGroup where di={0} and mi={1}", controller.di, CurrentID), null);
            return base.SendRequest(buffer);
        }
    }

    /// <summary>
    /// 组合权限请求
    /// </summary>
    public class PrivilegeGroupRequest : AccessDeviceRequestBase
    {
        /// <summary>
        /// Set when any card id in a built group was shifted by FingerID. This class never resets
        /// it, so it stays true for the life of the object.
        /// </summary>
        protected bool specail;

        public PrivilegeGroupRequest(DeviceBase device) : base(device) { NeedAnswerRequest = true; }

        /// <summary>
        /// 当前组合编号
        /// </summary>
        protected byte CurrentID { get; set; }

        /// <summary>
        /// 把组合成员加入组合
        /// </summary>
        /// <param name="tl"></param>
        /// <param name="idType"></param>
        private void addPrivilegeToGroup(ref MULTICARD tl, byte idType)
        {
            // Members come from the groups table for this device and the current group number, in
            // the order the query returns them.
            DataTable dtGroups = localDataBase.localRequestDataTable(string.Format("select id from groups where di={0} and mi={1}", controller.di, CurrentID), null);
            // Unused slots stay -1. At most five members are copied, because the loop breaks after
            // index 4.
            tl.Cards = new long[] { -1, -1, -1, -1, -1 };
            if (dtGroups != null && dtGroups.Rows.Count > 0)
            {
                for (int i = 0; i < dtGroups.Rows.Count; i++)
                {
                    tl.Cards[i] = long.Parse(dtGroups.Rows[i]["id"].ToString());
                    // Non-4G devices get FingerID added to positive ids of type 2. 4G devices get
                    // it subtracted from type 1 ids larger than FingerID. With F standing for
                    // FingerID, a type 2 id of 25 is sent as F+25 to a non-4G device.
                    if (tl.Cards[i] > 0 && idType == 2 && !(accessDev is FourGAccessDevice))
                    {
                        specail = true;
                        tl.Cards[i] += SysaniaServerInfo.FingerID;
                    }
                    if (tl.Cards[i] > 0 && idType == 1 && accessDev is FourGAccessDevice && tl.Cards[i] > SysaniaServerInfo.FingerID)
                    {
                        tl.Cards[i] -= SysaniaServerInfo.FingerID;
                        specail = true;
                    }
                    SysaniaCommon.Logger.Debug(string.Format("组合权限卡号:{0}", tl.Cards[i]));
                    if (i >= 4)
                        break;
                }
            }
        }

        /// <summary>
        /// 读取组合基本信息
        /// </summary>
        /// <param name="row"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        private MULTICARD getBaseInfo(DataRow row, ref int type)
        {
            MULTICARD info = new MULTICARD();
            info.Num = byte.Parse(row["mi"].ToString());
            // The slot position is the group number minus one, so group 1 occupies position 0.
            info.Position = (byte)(info.Num - 1);
            info.Right1 = byte.Parse(row["rt1"].ToString());
            info.Right2 = byte.Parse(row["rt2"].ToString());
            // Usable starts at 1 here; the staged-table reader later overwrites it from the enable
            // column.
            info.Usable = 1;
            info.Right3 = byte.Parse(row["rt3"].ToString());
            info.Right4 = byte.Parse(row["rt4"].ToString());
            info.Right5 = byte.Parse(row["rt5"].ToString());
            // WorkTime keeps its default when ti is empty.
            if (!string.IsNullOrEmpty(row["ti"].ToString()))
            {
                info.WorkTime = byte.Parse(row["ti"].ToString());
            }
            // bfinger gives the id type. If it does not parse, type becomes 0 and no shift
            // applies.
            int.TryParse(row["bfinger"].ToString(), out type);
            return info;
        }

        /// <summary>
        /// 从临时表读取组合
        /// </summary>
        /// <param name="row"></param>
        /// <returns></returns>
        protected MULTICARD getPrivilegeGroupFromTempDatabase(DataRow row)
        {
            MULTICARD info = new MULTICARD();
            if (row != null)
            {
                int type = -1;
                info = getBaseInfo(row, ref type);
                // Staged rows carry their five card ids in columns id1 to id5 instead of the
                // groups table, and the same FingerID shift rules apply.
                info.Cards = new long[5];
                info.Cards[0] = long.Parse(row["id1"].ToString());
                info.Cards[1] = long.Parse(row["id2"].ToString());
                info.Cards[2] = long.Parse(row["id3"].ToString());
                info.Cards[3] = long.Parse(row["id4"].ToString());
                info.Cards[4] = long.Parse(row["id5"].ToString());
                for (int i = 0; i < 5; i++)
                {
                    if (info.Cards[i] > 0 && type == 2 && !(accessDev is FourGAccessDevice))
                    {
                        specail = true;
                        info.Cards[i] += SysaniaServerInfo.FingerID;
                    }
                    if (info.Cards[i] > 0 && type == 1 && accessDev is FourGAccessDevice && info.Cards[i] > SysaniaServerInfo.FingerID)
                    {
                        info.Cards[i] -= SysaniaServerInfo.FingerID;
                        specail = true;
                    }
                }
                // Unlike groups built from priGroup, the enabled flag comes from the staged row's
                // enable column.
                info.Usable = byte.Parse(row["enable"].ToString());
            }
            return info;
        }

        /// <summary>
        /// 从组合表读取组合
        /// </summary>
        /// <param name="row"></param>
        /// <returns></returns>
        protected MULTICARD getPrivilegeGroupFromDatabase(DataRow row)
        {
            MULTICARD info = new MULTICARD();
            if (row != null)
            {
                int type = -1;
                info = getBaseInfo(row, ref type);
                addPrivilegeToGroup(ref info, (byte)type);
            }
            return info;
        }

        /// <summary>
        /// 失效组合
        /// </summary>
        /// <param name="num"></param>
        /// <returns></returns>
        protected MULTICARD getInValidGroup(byte num)
        {
            MULTICARD info = new MULTICARD();
            // A group number of 0 returns a default MULTICARD with no Cards array.
            if (num > 0)
            {
                info.Usable = 0;
                info.Num = num;
                info.Position = (byte)(num - 1);
                info.Cards = new long[] { -1, -1, -1, -1, -1 };
            }
            return info;
        }

        public override int SendRequest(byte[] buffer)
        {
            // Nothing is sent when priGroup has no row, and sendBackLength keeps whatever value it
            // already held.
            DataTable dtPrivilege = localDataBase.localRequestDataTable(string.Format("select * from priGroup where di={0} and mi={1} ", controller.di, CurrentID), null);
            if (dtPrivilege != null && dtPrivilege.Rows.Count > 0)
            {
                MULTICARD info = getPrivilegeGroupFromDatabase(dtPrivilege.Rows[0]);
                sendBackLength = ImportDll.SendMultiCard(buffer, 1, ref info);
            }
            return sendBackLength;
        }

        /// <summary>
        /// 还原组合卡号
        /// </summary>
        /// <param name="info"></param>
        /// <param name="type"></param>
        protected void getMutlInfo(MULTICARD info, int type)
        {
            // Undoes the send-time shift in place on the Cards array, but only after specail has
            // been set. For example, a 4G type 1 id sent as id−F is restored to id.
            for (int i = 0; i < info.Cards.Count(); i++)
            {
                if (info.Cards[i] > 0 && specail)
                {
                    if (accessDev is FourGAccessDevice && type == 1)
                    {
                        info.Cards[i] += SysaniaServerInfo.FingerID;
                    }
                    if (!(accessDev is FourGAccessDevice) && type == 2)
                    {
                        info.Cards[i] -= SysaniaServerInfo.FingerID;
                    }
                }
            }
        }

        public virtual bool handlePrigroup(MULTICARD info)
        {
            bool result = false;
            DataTable dtPrivilege = localDataBase.localRequestDataTable(string.Format("select * from priGroup where di={0} and mi={1} ", controller.di, info.Num), null);
            if (dtPrivilege != null && dtPrivilege.Rows.Count > 0)
            {
                // Succeeds only when the reply equals the group as rebuilt from priGroup and
                // groups at this moment. Unlike SendPriGroupRequest, a missing row counts as
                // failure.
                if (info.Equals(getPrivilegeGroupFromDatabase(dtPrivilege.Rows[0])))
                {
                    result = true;
                }
            }
            return result;
        }
    }
}
