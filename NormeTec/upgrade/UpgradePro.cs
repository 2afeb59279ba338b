/*
 * Brings the local database schema up to the running program's version and removes orphaned tunnel
 * permission rows. beginUpGradePro reads the stored version from serverInfo and compares it with
 * the entry assembly's version. When the two differ, it calls the three versioned steps in a fixed
 * order, and each step runs only if dbManagement.compareNumStr accepts that step's target version
 * against the stored one. Each step queries the RDB$ system tables to see what the schema already
 * has, queues only the DDL still needed into a list, and passes that list to
 * DoNormeTec.ExecuteBatch. cleanUpInvalidTunnelID stands apart and does not depend on any version
 * check.
 */
using SysaniaCommon;
using NormeTec.upgrade;
using System;
using System.Collections.Generic;
using System.Data;
using System.Reflection;
using System.Text;

namespace NormeTec.upgrade
{
    /// <summary>
    /// 本地数据库升级处理类
    /// </summary>
    public class UpgradePro
    {
        /// <summary>
        /// 数据库升级入口 ，这个函数会步骤发送
        /// </summary>
        public void beginUpGradePro()
        {
            //获取数据库中服务器与数据版本
            DataTable server_info = (DataBaseRequestHandleCenter.Instance.localRequestDataTable("select * from serverInfo;", null));
            // With a null result or no serverInfo row, no stored version is known and no upgrade
            // step runs at all.
            if (server_info != null && server_info.Rows.Count > 0)
            {
                // Only the first row's version column is read. It is passed unchanged into every
                // step, so all three compare against the version found at the start, not against
                // anything an earlier step changed.
                string dataVersion = server_info.Rows[0]["version"].ToString();
                //获取程序集合版本
                dbManagement.mainversion = Assembly.GetEntryAssembly().GetName().Version.ToString();
                //当数据版本与程序集版本不相等时走升级流程
                if (!String.IsNullOrWhiteSpace(dbManagement.mainversion) && dbManagement.mainversion != dataVersion)
                {
                    //按照时间顺序依次升级处理
                    doUpGradePro20240325(dataVersion);
                    // Each step checks its own target version, so a database several versions
                    // behind may run two or three steps in sequence, each sending its own batch.
                    doUpGradePro20240409(dataVersion);
                    doUpGradePro20240510(dataVersion);
                }
            }
        }

        /// <summary>
        /// 清除无效的通道权限 
        /// </summary>
        public void cleanUpInvalidTunnelID()
        {
            // Selects permission rows in TUNNEL_PRI whose TUNNEL_ID no longer appears in
            // ACCESS_TUNNEL.
            string sql = @"SELECT r.PRI_ID AS PRIID, r.WI, r.TUNNEL_ID AS TUNNELID, r.PWD, r.CARDNO, r.FINGERID
                            FROM TUNNEL_PRI r
                            WHERE r.TUNNEL_ID NOT IN(select TUNNEL_ID from ACCESS_TUNNEL);";
            // This query goes through the shared helper, not the request center used for
            // serverInfo. A null or empty result means the method returns without writing
            // anything.
            DataTable cleanUpInvalidTunnelID = DoNormeTec.SendWithReceipt(sql, null);
            if (cleanUpInvalidTunnelID != null && cleanUpInvalidTunnelID.Rows.Count > 0)
            {
                List<string> priIdList2 = new List<string>();
                StringBuilder priIds = new StringBuilder();
                List<string> strInfDels = new List<string>();

                foreach (DataRow dr in cleanUpInvalidTunnelID.Rows)
                {
                    // A comma goes only between ids, so rows with PRIID 5, 9 and 12 build
                    // "5,9,12".
                    if (priIds.Length > 0)
                    {
                        priIds.Append(",");
                    }
                    priIds.Append(dr["PRIID"].ToString());
                    strInfDels.Add($"PRIID：{dr["PRIID"]} - TUNNELID：{dr["TUNNELID"]} - WI：{dr["WI"]} - CARDNO：{dr["CARDNO"]} - FINGERID：{dr["FINGERID"]} \r");
                }
                // All found ids go into a single DELETE with an IN list, so the batch holds
                // exactly one statement however many rows matched; with the ids above it ends in
                // IN(5,9,12);.
                priIdList2.Add($"DELETE FROM TUNNEL_PRI r WHERE r.PRI_ID IN({priIds.ToString()});");
                if (priIdList2 != null && priIdList2.Count > 0)
                {
                    DoNormeTec.ExecuteBatch(priIdList2);
                    // The log records the DELETE text that was executed, which lists every removed
                    // PRI_ID.
                    SysaniaCommon.Logger.Info($"清除无效的通道权限：{string.Join(",", priIdList2)}");
                }
            }
        }

        #region
        //对指定版本进行更新
        private void doUpGradePro20240325(string dataVersion)
        {
            string updateVersion = "3.7.24.05";
            DataTable dataTable = null;
            if (dbManagement.compareNumStr(updateVersion, dataVersion))
            {
                //字段是否存在
                dataTable = DoNormeTec.SendWithReceipt(@"SELECT RDB$RELATION_NAME as TABLENAME, RDB$FIELD_NAME as FIELDNAME FROM RDB$RELATION_FIELDS r where RDB$RELATION_NAME in( 'ACCESS_TUNNEL', 'TUNNEL_PRI', 'EMPLOYEE') and RDB$FIELD_NAME in('CREATE_DATE', 'UPDATE_DATE');", null);

                // One list collects every statement this step needs. The checks below only append
                // to it, and nothing runs until the batch at the end of the method.
                List<string> lists = new System.Collections.Generic.List<string>();

                // The query matches any of the six table/column pairs. If even one pair already
                // exists, none of the six ALTER TABLE statements is queued; all six are queued
                // only when none exists.
                if (dataTable == null || dataTable.Rows.Count <= 0)
                {

                    lists.AddRange(new List<string>
                    {
                        "ALTER TABLE ACCESS_TUNNEL ADD CREATE_DATE INT64 default 0;",
                        "ALTER TABLE ACCESS_TUNNEL ADD UPDATE_DATE INT64 default 0;",

                        "ALTER TABLE TUNNEL_PRI ADD CREATE_DATE INT64 default 0;",
                        "ALTER TABLE TUNNEL_PRI ADD UPDATE_DATE INT64 default 0;",

                        "ALTER TABLE EMPLOYEE ADD CREATE_DATE INT64 default 0;",
                        "ALTER TABLE EMPLOYEE ADD UPDATE_DATE INT64 default 0;",
                    });
                }

                //触发器是否存在
                dataTable = DoNormeTec.SendWithReceipt(@"select RDB$TRIGGER_NAME as TRIGGERNAME, RDB$RELATION_NAME as TABLENAME, RDB$TRIGGER_SOURCE as TRIGGERSOURCE from RDB$TRIGGERS where RDB$TRIGGER_NAME = 'ACCESS_TUNNEL_DELETE';", null);
                // The trigger is created only when absent, so a repeated run does not queue a
                // second CREATE TRIGGER. Once it is active, deleting an ACCESS_TUNNEL row also
                // deletes that tunnel's TUNNEL_PRI rows.
                if (dataTable == null || dataTable.Rows.Count <= 0)
                {
                    lists.Add("CREATE TRIGGER ACCESS_TUNNEL_DELETE FOR ACCESS_TUNNEL ACTIVE AFTER DELETE POSITION 0 AS BEGIN delete from TUNNEL_PRI where TUNNEL_ID = old.TUNNEL_ID;  END");
                }

                //存储过程
                dataTable = DoNormeTec.SendWithReceipt(@"SELECT RDB$PROCEDURE_NAME AS PROCEDURENAME, RDB$PROCEDURE_SOURCE AS PROCEDURESOURCE FROM RDB$PROCEDURES where RDB$PROCEDURE_NAME='PRO$UPDATETUNNELREQUEST';", null);
                // ALTER procedure needs the procedure to exist, so it is queued only when the
                // lookup finds it. The new body inserts a T_TUNNEL_REQUEST row with REQUEST_COUNT
                // 3 only when no row exists yet for that tunnelId and requestType pair.
                if (dataTable != null && dataTable.Rows.Count > 0)
                {
                    //插入表T_TUNNEL_REQUEST仅限于不存在
                    lists.Add(@"ALTER  procedure PRO$UpdateTunnelRequest ( id INT32 DEFAULT 0, tunnelId INT32 DEFAULT 0, requestType BYTE DEFAULT 0)
                                           AS BEGIN
                                                if ((select count(id) from T_TUNNEL_REQUEST where TUNNEL_ID =:tunnelId and  REQUEST_TYPe =:requestType) = 0 )
                                                then
                                                    insert into T_TUNNEL_REQUEST(id, TUNNEL_ID, REQUEST_TYPe, REQUEST_COUNT) values(:id,:tunnelId,:requestType,3);
                                           END");
                }

                #region TUNNEL_PRI_FK TUNNEL_ID uk

                //查询是否存在TUNNEL_PRI TUNNEL_ID
                dataTable = DoNormeTec.SendWithReceipt(@"SELECT RDB$RELATION_NAME AS TABLENAME, RDB$FIELD_NAME AS FIELDNAME, RDB$FIELD_SOURCE AS FIELDSOURCE FROM RDB$RELATION_FIELDS r where RDB$RELATION_NAME = 'TUNNEL_PRI' and RDB$FIELD_NAME = 'TUNNEL_ID' and RDB$FIELD_SOURCE='BYTE32';", null);
                // A TUNNEL_ID still on the BYTE32 domain marks a table not yet changed to INT32.
                // Its three triggers are queued to be switched off first, so they stay inactive
                // while the column and key are changed below.
                if (dataTable != null && dataTable.Rows.Count > 0)
                {
                    lists.Add("ALTER TRIGGER UPD$TUNNEL_PRI INACTIVE;");
                    lists.Add("ALTER TRIGGER DEL$TUNNEL_PRI INACTIVE;");
                    lists.Add("ALTER TRIGGER INS$TUNNEL_PRI INACTIVE;");
                }
                // The result is saved before dataTable is reused, so the foreign-key drop below
                // happens only for a table that still needs converting.
                bool tunnelPriNarrow = dataTable != null && dataTable.Rows.Count > 0;
                //查询外键
                dataTable = DoNormeTec.SendWithReceipt(@"SELECT r.RDB$CONSTRAINT_NAME AS CONSTRAINTNAME, r.RDB$RELATION_NAME AS TABLENAME, r.RDB$CONSTRAINT_TYPE AS CONSTRAINTTYPE, r.RDB$INDEX_NAME FROM RDB$RELATION_CONSTRAINTS r where r.RDB$RELATION_NAME = 'TUNNEL_PRI' and r.RDB$CONSTRAINT_TYPE = 'FOREIGN KEY' and r.RDB$INDEX_NAME in(SELECT b.RDB$INDEX_NAME FROM RDB$INDEX_SEGMENTS b where b.RDB$FIELD_NAME = 'TUNNEL_ID');", null);
                // Every foreign key whose index covers TUNNEL_ID is dropped, so the type change
                // runs with no foreign key on that column. The constraint names come from the
                // catalog, so whatever names are present get dropped.
                if (tunnelPriNarrow && dataTable != null && dataTable.Rows.Count > 0)
                {
                    foreach (DataRow dr in dataTable.Rows)
                    {
                        lists.Add($"ALTER TABLE TUNNEL_PRI DROP CONSTRAINT {dr["CONSTRAINTNAME"].ToString()};");
                    }
                }
                //修改类型
                dataTable = DoNormeTec.SendWithReceipt(@"SELECT 1 FROM RDB$RELATION_FIELDS r where RDB$RELATION_NAME = 'TUNNEL_PRI' and RDB$FIELD_NAME = 'TUNNEL_ID' and RDB$FIELD_SOURCE='BYTE32';", null);
                // This repeats the same BYTE32 test. When it is true, the queued order is:
                // triggers off, foreign keys dropped, type changed, FK_INTEG_486 added with
                // cascade on update and delete, and triggers back on.
                if (dataTable != null && dataTable.Rows.Count > 0)
                {
                    lists.Add("ALTER TABLE TUNNEL_PRI ALTER TUNNEL_ID TYPE INT32;");
                    lists.Add("ALTER TABLE TUNNEL_PRI add constraint FK_INTEG_486 foreign key (TUNNEL_ID) references ACCESS_TUNNEL (TUNNEL_ID) on update CASCADE  on delete CASCADE;");
                    lists.Add("ALTER TRIGGER UPD$TUNNEL_PRI ACTIVE;");
                    lists.Add("ALTER TRIGGER DEL$TUNNEL_PRI ACTIVE;");
                    lists.Add("ALTER TRIGGER INS$TUNNEL_PRI ACTIVE;");
                }

                #endregion

                #region T_TUNNEL_REQUEST TUNNEL_ID uk
                //查询是否存在T_TUNNEL_REQUEST TUNNEL_ID
                DataTable requestNarrowTable = DoNormeTec.SendWithReceipt(@"SELECT 1 FROM RDB$RELATION_FIELDS r where RDB$RELATION_NAME = 'T_TUNNEL_REQUEST' and RDB$FIELD_NAME = 'TUNNEL_ID' and RDB$FIELD_SOURCE='BYTE32';", null);
                // The result is kept in a flag because both the constraint drop and the type
                // change below depend on it, while dataTable is reused.
                bool requestNarrow = requestNarrowTable != null && requestNarrowTable.Rows.Count > 0;
                //查询约束
                dataTable = DoNormeTec.SendWithReceipt(@"SELECT RDB$CONSTRAINT_NAME AS CONSTRAINTNAME, RDB$CONSTRAINT_TYPE AS CONSTRAINTTYPE, RDB$RELATION_NAME AS TABLENAME FROM RDB$RELATION_CONSTRAINTS r where r.RDB$RELATION_NAME = 'T_TUNNEL_REQUEST' and r.RDB$CONSTRAINT_TYPE = 'UNIQUE' and r.RDB$INDEX_NAME in( SELECT b.RDB$INDEX_NAME FROM RDB$INDEX_SEGMENTS b where b.RDB$FIELD_NAME = 'TUNNEL_ID');", null);
                // Unique constraints over TUNNEL_ID are dropped only for an unconverted table.
                // After the type change they are recreated as one unique constraint on (TUNNEL_ID,
                // REQUEST_TYPE).
                if (requestNarrow && dataTable != null && dataTable.Rows.Count > 0)
                {
                    foreach (DataRow dr in dataTable.Rows)
                    {
                        lists.Add($"ALTER TABLE T_TUNNEL_REQUEST DROP CONSTRAINT {dr["CONSTRAINTNAME"].ToString()};");
                    }
                }
                //修改类型
                if (requestNarrow)
                {
                    lists.Add("ALTER TABLE T_TUNNEL_REQUEST ALTER TUNNEL_ID TYPE INT32;");
                    lists.Add("ALTER TABLE T_TUNNEL_REQUEST add constraint UNQ_T_TUNNEL_REQUEST_1 unique (TUNNEL_ID, REQUEST_TYPE);");
                }
                #endregion
                // Everything this step queued goes out in one ExecuteBatch call. The call is made
                // even when lists is empty.
                DoNormeTec.ExecuteBatch(lists);
            }
        }

        //对指定版本进行更新
        private void doUpGradePro20240409(string dataVersion)
        {
            // Target version for the second step, compared the same way as in the first.
            string updateVersion = "3.7.24.06";
            DataTable dataTable = null;
            if (dbManagement.compareNumStr(updateVersion, dataVersion))
            {
                List<string> lists = new System.Collections.Generic.List<string>();
                //修改类型 TUNNEL_COMBO
                dataTable = DoNormeTec.SendWithReceipt(@"SELECT 1 FROM RDB$RELATION_FIELDS r where RDB$RELATION_NAME = 'TUNNEL_COMBO' and RDB$FIELD_NAME = 'TUNNEL_ID' and RDB$FIELD_SOURCE='BYTE32';", null);
                // TUNNEL_COMBO gets the same sequence as TUNNEL_PRI: its triggers are turned off,
                // its foreign keys on TUNNEL_ID are dropped, the column is changed to INT32, a
                // cascading foreign key to ACCESS_TUNNEL is added, and the triggers are turned on
                // again.
                if (dataTable != null && dataTable.Rows.Count > 0)
                {
                    lists.Add("ALTER TRIGGER UPD$TUNNEL_COMBO INACTIVE;");
                    lists.Add("ALTER TRIGGER DEL$TUNNEL_COMBO INACTIVE;");
                    lists.Add("ALTER TRIGGER INS$TUNNEL_COMBO INACTIVE;");
                    // This constraint lookup runs only inside the BYTE32 branch, so a table that
                    // is already converted is not touched.
                    DataTable fk2 = DoNormeTec.SendWithReceipt(@"SELECT RDB$CONSTRAINT_NAME AS CONSTRAINTNAME, RDB$CONSTRAINT_TYPE AS CONSTRAINTTYPE, RDB$RELATION_NAME AS TABLENAME FROM RDB$RELATION_CONSTRAINTS r where r.RDB$RELATION_NAME = 'TUNNEL_COMBO' and r.RDB$CONSTRAINT_TYPE = 'FOREIGN KEY' and r.RDB$INDEX_NAME in(SELECT b.RDB$INDEX_NAME FROM RDB$INDEX_SEGMENTS b where b.RDB$FIELD_NAME = 'TUNNEL_ID'); ", null);
                    if (fk2 != null && fk2.Rows.Count > 0)
                    {
                        foreach (DataRow dr in fk2.Rows)
                        {
                            lists.Add($"ALTER TABLE TUNNEL_COMBO DROP CONSTRAINT {dr["CONSTRAINTNAME"].ToString()};");
                        }
                    }
                    // FK_TUNNEL_COMBO_0 is queued after the type change, so it is created on the
                    // INT32 column.
                    lists.Add("ALTER TABLE TUNNEL_COMBO ALTER TUNNEL_ID TYPE INT32;");
                    lists.Add("alter table TUNNEL_COMBO add constraint FK_TUNNEL_COMBO_0 foreign key(TUNNEL_ID) references ACCESS_TUNNEL(TUNNEL_ID) on update CASCADE on delete CASCADE;");

                    lists.Add("ALTER TRIGGER UPD$TUNNEL_COMBO ACTIVE;");
                    lists.Add("ALTER TRIGGER DEL$TUNNEL_COMBO ACTIVE;");
                    lists.Add("ALTER TRIGGER INS$TUNNEL_COMBO ACTIVE;");
                }

                //修改类型 TUNNEL_HOLIDAY
                dataTable = DoNormeTec.SendWithReceipt(@"SELECT 1 FROM RDB$RELATION_FIELDS r where RDB$RELATION_NAME = 'TUNNEL_HOLIDAY' and RDB$FIELD_NAME = 'TUNNEL_ID' and RDB$FIELD_SOURCE='BYTE32';", null);
                // For TUNNEL_HOLIDAY, both the foreign keys and the unique constraints on
                // TUNNEL_ID are dropped. Both kinds are recreated: a cascading foreign key and a
                // unique constraint on (TUNNEL_ID, HOLIDAY_SID).
                if (dataTable != null && dataTable.Rows.Count > 0)
                {
                    lists.Add("ALTER TRIGGER UPD$TUNNEL_HOLIDAY INACTIVE;");
                    lists.Add("ALTER TRIGGER DEL$TUNNEL_HOLIDAY INACTIVE;");
                    lists.Add("ALTER TRIGGER INS$TUNNEL_HOLIDAY INACTIVE;");
                    DataTable fk2 = DoNormeTec.SendWithReceipt(@"SELECT RDB$CONSTRAINT_NAME AS CONSTRAINTNAME, RDB$CONSTRAINT_TYPE AS CONSTRAINTTYPE, RDB$RELATION_NAME AS TABLENAME FROM RDB$RELATION_CONSTRAINTS r where r.RDB$RELATION_NAME = 'TUNNEL_HOLIDAY' and r.RDB$CONSTRAINT_TYPE in('FOREIGN KEY','UNIQUE') and r.RDB$INDEX_NAME in(SELECT b.RDB$INDEX_NAME FROM RDB$INDEX_SEGMENTS b where b.RDB$FIELD_NAME = 'TUNNEL_ID'); ", null);
                    if (fk2 != null && fk2.Rows.Count > 0)
                    {
                        foreach (DataRow dr in fk2.Rows)
                        {
                            lists.Add($"ALTER TABLE TUNNEL_HOLIDAY DROP CONSTRAINT {dr["CONSTRAINTNAME"].ToString()};");
                        }
                    }
                    lists.Add("ALTER TABLE TUNNEL_HOLIDAY ALTER TUNNEL_ID TYPE INT32;");
                    lists.Add("alter table TUNNEL_HOLIDAY add constraint FK_TUNNEL_HOLIDAY_0 foreign key(TUNNEL_ID) references ACCESS_TUNNEL(TUNNEL_ID) on update CASCADE on delete CASCADE;");
                    lists.Add("alter table TUNNEL_HOLIDAY add constraint UNQ_TUNNEL_HOLIDAY_0 unique(TUNNEL_ID, HOLIDAY_SID); ");
                    lists.Add("ALTER TRIGGER UPD$TUNNEL_HOLIDAY ACTIVE;");
                    lists.Add("ALTER TRIGGER DEL$TUNNEL_HOLIDAY ACTIVE;");
                    lists.Add("ALTER TRIGGER INS$TUNNEL_HOLIDAY ACTIVE;");
                }

                //修改类型 TUNNEL_PASSWORD
                dataTable = DoNormeTec.SendWithReceipt(@"SELECT 1 FROM RDB$RELATION_FIELDS r where RDB$RELATION_NAME = 'TUNNEL_PASSWORD' and RDB$FIELD_NAME = 'TUNNEL_ID' and RDB$FIELD_SOURCE='BYTE32';", null);
                // TUNNEL_PASSWORD is converted with no trigger statements. Its foreign key and its
                // unique constraint on (TUNNEL_ID, PASSWORD_TYPE) are dropped and recreated around
                // the type change.
                if (dataTable != null && dataTable.Rows.Count > 0)
                {
                    DataTable fk2 = DoNormeTec.SendWithReceipt(@"SELECT RDB$CONSTRAINT_NAME AS CONSTRAINTNAME, RDB$CONSTRAINT_TYPE AS CONSTRAINTTYPE, RDB$RELATION_NAME AS TABLENAME FROM RDB$RELATION_CONSTRAINTS r where r.RDB$RELATION_NAME = 'TUNNEL_PASSWORD' and r.RDB$CONSTRAINT_TYPE in('FOREIGN KEY','UNIQUE') and r.RDB$INDEX_NAME in(SELECT b.RDB$INDEX_NAME FROM RDB$INDEX_SEGMENTS b where b.RDB$FIELD_NAME = 'TUNNEL_ID'); ", null);
                    if (fk2 != null && fk2.Rows.Count > 0)
                    {
                        foreach (DataRow dr in fk2.Rows)
                        {
                            lists.Add($"ALTER TABLE TUNNEL_PASSWORD DROP CONSTRAINT {dr["CONSTRAINTNAME"].ToString()};");
                        }
                    }
                    lists.Add("ALTER TABLE TUNNEL_PASSWORD ALTER TUNNEL_ID TYPE INT32;");
                    lists.Add("alter table TUNNEL_PASSWORD add constraint FK_TUNNEL_PASSWORD_0 foreign key(TUNNEL_ID) references ACCESS_TUNNEL(TUNNEL_ID) on update CASCADE on delete CASCADE;");
                    lists.Add("alter table TUNNEL_PASSWORD add constraint UNQ_TUNNEL_PASSWORD_0 unique(TUNNEL_ID, PASSWORD_TYPE);");
                }
                // Statements for all three tables share one batch. A database needing only
                // TUNNEL_HOLIDAY converted sends nine statements, plus one DROP CONSTRAINT for
                // each constraint found.
                DoNormeTec.ExecuteBatch(lists);
            }
        }

        //对指定版本进行更新
        private void doUpGradePro20240510(string dataVersion)
        {
            // Target version for the third step, compared the same way as the earlier two.
            string updateVersion = "3.7.24.07";
            DataTable dataTable = null;
            if (dbManagement.compareNumStr(updateVersion, dataVersion))
            {
                List<string> lists = new System.Collections.Generic.List<string>();

                dataTable = DoNormeTec.SendWithReceipt(@"SELECT RDB$RELATION_NAME as TABLENAME, RDB$FIELD_NAME as FIELDNAME FROM RDB$RELATION_FIELDS r where RDB$RELATION_NAME in( 'CONFIRMEVENT') and RDB$FIELD_NAME in('EMWI');", null);
                // EMWI is added only when CONFIRMEVENT lacks it, with -1 as its default value.
                if (dataTable == null || dataTable.Rows.Count <= 0)
                {
                    lists.AddRange(new List<string>
                    {
                        "ALTER TABLE CONFIRMEVENT ADD EMWI INT32 default -1;",
                    });
                }

                // Unlike the first two steps, this one sends the batch only when at least one
                // statement was queued. If EMWI already exists, the catalog check is the only
                // database call.
                if (lists != null && lists.Count > 0)
                {
                    DoNormeTec.ExecuteBatch(lists);
                }
            }
        }
        #endregion

        /// <summary>
        /// Shared helper for every catalog query and batch in this class, except the serverInfo
        /// read in beginUpGradePro.
        /// </summary>
        private DbHelper DoNormeTec = DataAccess.helper;
        /// <summary>
        /// Holds mainversion, which beginUpGradePro sets, and provides compareNumStr, which all
        /// three steps use to decide whether they run.
        /// </summary>
        private DbManagement dbManagement = new DbManagement();
    }
}
