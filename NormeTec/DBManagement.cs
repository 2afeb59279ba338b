/*
 * Prepares the local Firebird database at startup and manages its backups. loadNormeTec first
 * makes sure the live file exists: it copies the shadow file, or builds a new database and then
 * restores the newest dated backup over it. When the file already exists, it takes today's backup,
 * prunes old backups and recreates a missing shadow. It then stamps the assembly version, runs
 * upgrade SQL from the embedded UpdateSQL XML when the stored version differs from mainversion,
 * applies plugin scripts and runs the CreateDaily script. New and restored databases are built in
 * the helper's temp file, which is copied over the live file after the helper's connection is
 * closed.
 */
using FirebirdSql.Data.FirebirdClient;
using FirebirdSql.Data.Services;
using SysaniaCommon;
using ZenteRia.NewAccess.Model;
using ZenteRia.Config;
using ZenteRia.NewAccess;
using NormeTec.upgrade;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Text;
using System.Xml;

namespace NormeTec
{
    public class DbManagement
    {
        /// <summary>
        /// Shared helper taken from DataAccess.helper when the instance is built; it supplies the
        /// live and temp connection strings and file names used throughout this class.
        /// </summary>
        private DbHelper DoNormeTec = DataAccess.helper;

        /// <summary>
        /// Cached backup directory, filled on the first read of BackUpDir; it can stay empty when
        /// no writable location is found.
        /// </summary>
        private string _backPath;
        /// <summary>
        /// Version the database schema should reach. It must be set before loadNormeTec, because
        /// checkMainVersion compares against it and doUpdateSQl and addServerInfo write it into
        /// SERVERINFO.
        /// </summary>
        public string mainversion { get; set; }

        /// <summary>
        /// Static shared instance created when the class is first used; the public setter lets
        /// callers replace it.
        /// </summary>
        public static DbManagement Instance { get; set; } = new DbManagement();
        /// <summary>
        /// Step labels mapped to the embedded scripts that are run when a new database is created;
        /// it is replaced with an empty dictionary at the start of each loadNormeTecBefore call.
        /// </summary>
        public Dictionary<string, string> loadList { get; private set; }

        /// <summary>
        /// Copies the shadow file over the live database file; any I/O error gives false, and the
        /// caller then falls back to creating a new database.
        /// </summary>
        private bool restoreFromShadow()
        {
            bool retValue = true;
            try
            {
                File.Copy(ShadowFileName, DoNormeTec.FileName, true);
            }
            catch
            {
                retValue = false;
            }
            return retValue;
        }

        /// <summary>
        /// Restores the newest dated backup; when no backup file is found the result stays true, so
        /// a freshly created empty database is kept.
        /// </summary>
        private bool restoreFromBackUp()
        {
            bool retValue = true;
            string fileName = TopBackupFileName;
            if (!string.IsNullOrWhiteSpace(fileName))
            {
                retValue = ReStoreDatabase(fileName);
            }
            return retValue;
        }

        /// <summary>
        /// Reads the first serverInfo row and compares its dbversion column with the executing
        /// assembly version; returns false when the query gives no table or no rows.
        /// </summary>
        private bool checkDBVersion()
        {
            string thisVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString();
            DataTable dt = DoNormeTec.SendWithReceipt("select * from serverInfo", null);
            if (dt != null && dt.Rows.Count > 0)
            {
                // A different assembly version is stamped on the existing database, which
                // checkMainVersion then upgrades. A serverInfo table with no rows makes startup fail.
                if (thisVersion == dt.Rows[0]["dbversion"].ToString())
                    return true;
                else
                    return DoNormeTec.ExecuteNonQuery("update SERVERINFO set DBVERSION=@dbversion ", new Dictionary<string, object> { { "dbversion", thisVersion } });
            }
            return false;
        }

        /// <summary>
        /// Concatenates the dot-separated parts into one number, e.g. "1.2.10" gives "1210" and
        /// then 1210. An empty string or only dots gives 0; a non-digit part or a total beyond int
        /// range makes int.Parse throw.
        /// </summary>
        public int versionToInt(string version)
        {
            string[] splitStr = version.Split('.');
            StringBuilder sb = new StringBuilder();
            foreach(string str in splitStr)
            {
                sb.Append(str);
            }
            if(string.IsNullOrWhiteSpace(sb.ToString()))
            {
                return 0;
            }
            return int.Parse(sb.ToString());

        }
        /// <summary>
        /// Returns true only when str1 is strictly newer than str2. Each part is first left-padded
        /// to two digits so parts line up by position: "1.3.1" becomes 10301 and "1.2.10" becomes
        /// 10210, so the first is newer. Equal versions give false.
        /// </summary>
        public bool compareNumStr(string str1,string str2)
        {
            string[] str1Split = str1.Split('.');
            string[] str2Split = str2.Split('.');
            if (str1Split != null && str2Split != null)
            {
                int num1 = versionToInt(string.Join(".", str1Split.Select((item) => { return item.PadLeft(2, '0'); })));
                int num2 = versionToInt(string.Join(".", str2Split.Select((item) => { return item.PadLeft(2, '0'); })));
                if (num1 > num2)
                {
                    return true;
                }
            }
            return false;

        }

        /// <summary>
        /// Collects the sql texts of every update block in UpdateSQL whose version is newer than
        /// currentVersion, in document order, then runs them one by one with LoadScript and stops
        /// at the first failure. After the scripts, UpgradePro.beginUpGradePro runs and
        /// SERVERINFO.version is set to mainversion. When UpdateSQL or currentVersion is blank,
        /// nothing is collected, but the upgrade step and the version stamp still run.
        /// </summary>
        private bool doUpdateSQl(string currentVersion)
        {
            List<string> sqlScription = new List<string>();
            if (!string.IsNullOrWhiteSpace(Resource.UpdateSQL) && !string.IsNullOrWhiteSpace(currentVersion))
            {
                try
                {
                    // A stored version that gives no number is refused; blocks are compared
                    // with compareNumStr, so "1.3.1" is newer than "1.2.10".
                    int numVersion = versionToInt(currentVersion) ;
                    if (numVersion>0)
                    {
                        XmlDocument xmlDoc = new XmlDocument();
                        xmlDoc.LoadXml(Resource.UpdateSQL);
                        // Expects a root updateInfo element holding update elements that carry a
                        // version attribute and sql children; a missing element or attribute
                        // throws, and the catch turns that into false.
                        XmlNodeList xmlList = xmlDoc.SelectSingleNode("updateInfo").SelectNodes("update");
                        if (xmlList.Count > 0)
                        {
                            foreach (XmlNode xml in xmlList)
                            {
                                string version = xml.Attributes["version"].Value.ToString();
                                if (!string.IsNullOrWhiteSpace(version) && compareNumStr(version, currentVersion))
                                {
                                    foreach (XmlNode xmlNode in xml.SelectNodes("sql"))
                                    {
                                        sqlScription.Add(xmlNode.InnerText);
                                    }
                                }
                            }


                        }
                    }
                    else
                    {
                        Logger.Error("解析版本号错误："+currentVersion);
                        return false;
                    }

                }
                catch(Exception ex) 
                {
                    Logger.Exception("执行SQL更新", ex);
                    return false;
                }
            }
            // Scripts run only after the whole XML has been parsed, so a parse error returns
            // before any collected SQL is executed.
            foreach (string sql in sqlScription)
            {
                if(!DoNormeTec.LoadScript(sql))
                {
                    return false;
                }
            }
            UpgradePro pro = new UpgradePro();
            pro.beginUpGradePro();
            Dictionary<string, object> versionParams = new Dictionary<string, object>();
            versionParams.Add("version", mainversion);
            return DoNormeTec.ExecuteNonQuery("update SERVERINFO set version=@version ", versionParams);
        }

        /// <summary>
        /// Writes the given code version into every SERVERINFO row, since the statement has no
        /// WHERE clause; the result is whatever the helper's ExecuteNonQuery reports.
        /// </summary>
        public bool updateServerCodeVersion(string codeVersion)
        {
            Dictionary<string, object> codeVersionParams = new Dictionary<string, object>();
            codeVersionParams.Add("codeVersion", codeVersion);
            return DoNormeTec.ExecuteNonQuery("update SERVERINFO set CODEVERSION=@codeVersion ", codeVersionParams);
        }

        /// <summary>
        /// Wraps the first serverInfo row in a ServerVersionInfo, or returns null when the query
        /// gives no table or no rows.
        /// </summary>
        public ServerVersionInfo getServerInfo()
        {
            DataTable dt = DoNormeTec.SendWithReceipt("select * from serverInfo", null);
            ServerVersionInfo vInfo = null;
            if (dt != null && dt.Rows.Count > 0)
            {
                vInfo = new ServerVersionInfo();
                vInfo.fillData(dt.Rows[0]);
                
            }
            return vInfo;
        }

        /// <summary>
        /// Runs the upgrade only when the stored version text differs from mainversion, by exact
        /// string match. cleanUpInvalidTunnelID runs whenever a serverInfo row exists, even after a
        /// failed upgrade; with no row the check passes.
        /// </summary>
        private bool checkMainVersion()
        {
            DataTable dt = DoNormeTec.SendWithReceipt("select * from serverInfo", null);
            if (dt != null && dt.Rows.Count > 0)
            {
                bool versionTag = true;
                if (mainversion != dt.Rows[0]["version"].ToString())
                {
                    versionTag=doUpdateSQl(dt.Rows[0]["version"].ToString());
                }
                UpgradePro pro = new UpgradePro();
                pro.cleanUpInvalidTunnelID();
                return versionTag;
            }
            return true;
        }


        /// <summary>
        /// Each *.sql file in the plugins folder holds XML whose sql elements carry the statement
        /// in a code attribute. A file is deleted after its batch succeeds, so it runs once. The
        /// first failing batch stops the loop and leaves that file and any later ones in place.
        /// With no files the result is true, and XML load errors are not caught here.
        /// </summary>
        private bool checkPlugins()
        {
            bool ret = true;
            string[] files = System.IO.Directory.GetFiles(ApplicationFilePath.pluginsPath,"*.sql");
            foreach (string file in files)
            {

                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.Load(file);
                List<string> sqlScription = new List<string>();
                foreach (XmlNode xml in xmlDoc.SelectSingleNode("updateInfo").SelectNodes("update"))
                {
                    foreach (XmlNode xmlNode in xml.SelectNodes("sql"))
                    {
                        sqlScription.Add(xmlNode.Attributes["code"].Value);
                    }
                }
                ret = DoNormeTec.ExecuteBatch(sqlScription);
                if (ret)
                { 
                    File.Delete(file);
                }
                else
                {
                    return false;
                }
            }
            return ret;
        }

            //启动时启动服务器程序，
        public  bool loadNormeTec()
        {
            // The steps run in this order and each must succeed; any false ends startup with
            // false. CreateDaily runs on every successful start, not only when the database is
            // first created.
            if(loadNormeTecBefore())
            {
                if(checkDBVersion())
                {
                    if (checkMainVersion())
                    {
                        if (checkPlugins())
                        {
                            return DoNormeTec.LoadScript(Resource.CreateDaily);
                        }
                    }
                }
                else
                {
                    return false;
                }
            }
            return false;
        }
        //复制备份文件和数据文件
        private bool loadNormeTecBefore()
        {
            // A missing live file is rebuilt in this order: copy the shadow file; if that is
            // absent or fails, create a new database and then overlay the newest backup when one
            // exists. If that restore fails, the new database and the shadow file are both deleted
            // and the method returns false. A present live file gets today's backup, pruning of
            // old backups, and a shadow when the shadow file is missing; the backup result is
            // ignored here.
            loadList = new Dictionary<string, string>();
            if (!File.Exists(DoNormeTec.FileName))
            {
                //数据库，但是还原失败或者并无备份，创建
                bool restoreResult = false;
                if (File.Exists(ShadowFileName))
                {
                    restoreResult = restoreFromShadow();
                }
                if (!restoreResult)
                {
                    if(createNormeTec())
                    {
                        if(!restoreFromBackUp())
                        {
                            //如果从影子文件和备份文件恢复都失败了
                            
                            //那么清理掉现在创建的数据库和影子文件
                            if (File.Exists(DoNormeTec.FileName))
                            {
                                File.Delete(DoNormeTec.FileName);
                            }
                            if (File.Exists(ShadowFileName))
                            {
                                File.Delete(ShadowFileName);
                            }
                            return false;
                        }
                        else
                        {
                            //具有备份
                            DoNormeTec.Close();
                            return true;
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
            }
            else
            {
                //数据库存在，备份
                BackupDataBase();
                //清理当前最老的文件
                cleanBackup();
                //存在数据文件，但是不存在shadow文件。创建
                if (!File.Exists(ShadowFileName))
                {
                    CreateShadow();
                }
            }
            return true;
        }

        /// <summary>
        /// Deletes any existing shadow file, drops Firebird shadow set 1 and creates it again at
        /// ShadowFileName. The drop's result is ignored so this also works when no shadow exists,
        /// and only the create result is returned. It also sets ApplicationInfo.startWithWindows to
        /// true.
        /// </summary>
        public bool CreateShadow()
        {
            ApplicationInfo.startWithWindows = true;
            if (File.Exists(ShadowFileName))
            {
                File.Delete(ShadowFileName);
            }
            DoNormeTec.ExecuteNonQuery(string.Format("drop shadow 1"), null);
            return DoNormeTec.ExecuteNonQuery(string.Format("create shadow 1 '{0}'", ShadowFileName ), null);
        }

        /// <summary>
        /// Builds a new database in the helper's temp file. It runs the embedded scripts through
        /// LoadTempScript, seeds rows with addServerInfo, copies the temp file over the live file,
        /// deletes the temp file, closes the connection and adds a shadow. Any failing script or
        /// seed step returns false before the live file is touched.
        /// </summary>
        private bool createNormeTec()
        {
            FbConnection.CreateDatabase(DoNormeTec.TempConnectionString, overwrite: true);
            // loadList is a Dictionary, so adding the same step label twice throws. loadList is
            // reset in loadNormeTecBefore, which must run before this method is called.
            loadList.Add("正在创建定义...", Resource.CreateDefinition);
            loadList.Add("正在创建表...", Resource.CreateTable);
            loadList.Add("正在创建存储过程...", Resource.CreateProcedure);
            loadList.Add("正在创建触发器...", Resource.CreateTrigger);
            loadList.Add("正在生成事件信息...", Resource.CreateEventList);
            loadList.Add("正在初始化日常信息...", Resource.CreateDaily);
            foreach (KeyValuePair<string, string> item in loadList)
            {
                if (false == DoNormeTec.LoadTempScript(item.Value))
                    return false;
            }

            if (false == addServerInfo())
                return false;
            File.Copy(DoNormeTec.TempFileName, DoNormeTec.FileName, true);
            File.Delete(DoNormeTec.TempFileName);

            DoNormeTec.Close();
            return CreateShadow();
        }
        /// <summary>
        /// Seeds rows in the temp database. The serverinfo insert is positional: {2} puts
        /// mainversion in the first column, {1} the assembly version in the second, and {0} the
        /// current time from CommonHandler.DateTimeToLongString in the fifth.
        /// </summary>
        private bool addServerInfo()
        {
            List<string> sqlScription = new List<string>();
            sqlScription.Add("INSERT INTO BM(Ai,ag) VALUES(0,0)");
            sqlScription.Add(string.Format("insert into serverinfo values('{2}','{1}','','',{0},60110,60110,1,0,'')", CommonHandler.DateTimeToLongString(DateTime.Now), System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString(),mainversion));
            sqlScription.Add(string.Format("INSERT INTO USR (UNM,PSW,RHT) VALUES ('admin','{0}',0)", EncodeAndDecode.createMD5("admin")));
            // Inserts start1 900 and end1 1700 here, and below, USERROLEPRI rows for role ids 0, 1
            // and 2, each spanning 000000 to 235959.
            sqlScription.Add(string.Format("INSERT INTO TIMEGROUP (start1,end1) VALUES (900,1700)"));
            sqlScription.Add("INSERT INTO USERROLEPRI (ROLEID, ROLEPRI, CROLEPRI, CSTARTTIME, CENDTIME) VALUES(0, 0, 0, '000000', '235959')");
            sqlScription.Add("INSERT INTO USERROLEPRI (ROLEID, ROLEPRI, CROLEPRI, CSTARTTIME, CENDTIME) VALUES(1, 0, 0, '000000', '235959')");
            sqlScription.Add("INSERT INTO USERROLEPRI (ROLEID, ROLEPRI, CROLEPRI, CSTARTTIME, CENDTIME) VALUES(2, 0, 0, '000000', '235959')");
            foreach (string sql in sqlScription)
            {
                if (false == DoNormeTec.ExecuteTempNonQuery(sql, null))
                    return false;
            }
            bool retValue;
            // The three default files are stored with types 1, 2 and 4. Each is tried only if the
            // previous one succeeded, so a missing or oversized file makes database creation fail.
            retValue = addDefaultVoiceFile(1, "default.bin", "默认语音文件");
            if (retValue)
                retValue = addDefaultVoiceFile(2, "default.mpd", "默认新版语音文件");
            if (retValue)
                retValue = addDefaultVoiceFile(4, "default.Dat", "默认LED文件");
            return retValue;
        }

        private bool addDefaultVoiceFile( byte type,string filename,string name )
        {
            string filePath = Path.Combine(ApplicationFilePath.DataPath,  filename);
            FileInfo fileinfo = new FileInfo(filePath);
            if(fileinfo.Exists&&fileinfo.Length<2*1024*1024)
            {


                byte[] buffer = new byte[fileinfo.Length];
                using (FileStream fs = new FileStream(filePath, FileMode.Open, FileAccess.Read))
                {       
                    // A single Read must return the whole length; a shorter read gives false
                    // instead of storing part of the file.
                    if (fs.Read(buffer, 0, (int)fileinfo.Length) == fileinfo.Length)
                    {
                        Dictionary<string, object> imgparamas = new Dictionary<string, object>();
                        imgparamas.Add("sd", buffer);
                         return DoNormeTec.ExecuteTempNonQuery(string.Format("insert into snd(stype,sd,sname) values({0},@sd,'{1}')", type, name), imgparamas);

                    }
                    else
                    {
                        return false;
                    }
                }
            }
            else
            {
                Logger.Error("默认文件不存在，或者超过2M");
                return false;
            }
        }

        public string DataBaseFileName { get { return DoNormeTec.FileName; } }
        public string TopBackupFileName { get { return getTopBackupFile(); } }
        /// <summary>
        /// Lists the dates of the backups in BackUpDir. Each *.abk name without its extension must
        /// parse as a DateTime, and other names are skipped. Only dates are returned, so callers
        /// rebuild file names with BackUpNamePrefix.
        /// </summary>
        private List<DateTime> getBackupFileList()
        {
            string[] fileNames=  Directory.GetFiles(BackUpDir, "*"+BackupNameSuffix, SearchOption.TopDirectoryOnly);
            List<DateTime> list= new List<DateTime>();
            foreach (string fileName in fileNames)
            {
                DateTime dtm= DateTime.Now.Date;
                if(DateTime.TryParse(Path.GetFileNameWithoutExtension(fileName),out dtm))
                {
                    list.Add(dtm);
                }
            }
            return list;
        }

        /// <summary>
        /// Picks the latest date and rebuilds its file name in yyyy-MM-dd form. It returns an empty
        /// string when there are no backups, which restoreFromBackUp treats as nothing to restore.
        /// </summary>
        public string getTopBackupFile()
        {
            List<DateTime> list = getBackupFileList();
            if (list.Count > 0)
            {
                DateTime last = list.Select((DateTime) => DateTime).Max();
                return Path.Combine(BackUpDir, BackUpNamePrefix(last) + BackupNameSuffix);
            }
            return string.Empty;
        }
        public string BackupNameSuffix { get { return ".abk"; } }  
        /// <summary>
        /// Backup names are the date in yyyy-MM-dd form, so there is one backup file per day, and a
        /// second backup on the same day targets the same file.
        /// </summary>
        private string BackUpNamePrefix(DateTime data) { return data.ToString("yyyy-MM-dd"); }

        public string ShadowNameSuffix { get { return ".shd"; } }

        /// <summary>
        /// Computes the directory once and caches it in _backPath. If the cached directory is
        /// missing and cannot be created, it searches again and creates the new result, and a
        /// second failure throws. It can return an empty string when no writable location exists.
        /// </summary>
        public string BackUpDir
        {
            get
            {
                if (string.IsNullOrEmpty(_backPath))
                {
                    _backPath = getBackUpPath(); 
                }
                if (!string.IsNullOrEmpty(_backPath))
                {
                    if (!Directory.Exists(_backPath))
                    {
                        try
                        {
                            Directory.CreateDirectory(_backPath);
                        }
                        catch
                        {
                            _backPath = getBackUpPath();
                            if (!Directory.Exists(_backPath))
                            {
                                Directory.CreateDirectory(_backPath);
                            }
                        }
                    }
                }
                return _backPath;
            }   
        }

        /// <summary>
        /// Tries fixed drives from the last listed to the first and returns the first sysaniaBackup
        /// folder in a drive root that can be created and written, checked by writing and deleting
        /// test.tmp. If every drive fails it tries the same folder on C:, and returns an empty
        /// string when that fails too.
        /// </summary>
        private string getBackUpPath()
        {
            // 获取系统上所有的驱动器
            DriveInfo[] drivers = DriveInfo.GetDrives();

            // 倒序遍历驱动器列表
            for (int lp = drivers.Length - 1; lp >= 0; lp--)
            {
                DriveInfo drive = drivers[lp];

                // 过滤掉软盘驱动器、光驱、网络磁盘等
                if (drive.DriveType == DriveType.Fixed)
                {
                    // 构建备份目录路径
                    string backupPath = Path.Combine(drive.RootDirectory.FullName, "sysaniaBackup");

                    // 尝试创建或使用备份目录，并检查是否可写
                    try
                    {
                        if (!Directory.Exists(backupPath))
                        {
                            Directory.CreateDirectory(backupPath);
                        }

                        // 测试写入权限
                        string testFile = Path.Combine(backupPath, "test.tmp");
                        File.WriteAllText(testFile, "test");
                        File.Delete(testFile);

                        // 如果以上操作都成功，说明该路径可以使用
                        return backupPath;
                    }
                    catch
                    {
                        // 如果发生任何异常（无权限、磁盘不可写等），跳过此驱动器
                        continue;
                    }
                }
            }
            string path = Path.Combine("C:\\", "sysaniaBackup");

            // 尝试创建或使用备份目录，并检查是否可写
            try
            {
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }

                // 测试写入权限
                string testFile = Path.Combine(path, "test.tmp");
                File.WriteAllText(testFile, "test");
                File.Delete(testFile);

                // 如果以上操作都成功，说明该路径可以使用
                return path;
            }
            catch
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Today's backup path in BackUpDir, named from the current local date.
        /// </summary>
        public string BackUpFileName
        {
            get 
            {
                return Path.Combine(BackUpDir,
                    BackUpNamePrefix(DateTime.Now)+
                    BackupNameSuffix); 
            }
        }
        /// <summary>
        /// The shadow file sits in the backup directory under a fixed name, so it moves with
        /// BackUpDir when the directory resolves to another drive.
        /// </summary>
        public string ShadowFileName
        { get { return Path.Combine( BackUpDir, "sysania" + ShadowNameSuffix); } }

        /// <summary>
        /// Deletes backup files dated more than AppConfig.Instance.dbBackUpDays days before now.
        /// File dates are at midnight, so with 7 days a file from 7 days ago is 7.x days old and is
        /// removed, while one from 6 days ago stays; today and the previous six days are kept.
        /// </summary>
        private void cleanBackup()
        {
            List<DateTime> list = getBackupFileList();
            foreach (DateTime time in list)
            {
                if(new TimeSpan(DateTime.Now.Ticks-time.Ticks).TotalDays>AppConfig.Instance.dbBackUpDays)
                {
                    deleteFile(Path.Combine(BackUpDir, BackUpNamePrefix(time) + BackupNameSuffix));
                }
            }
        }

        /// <summary>
        /// Drops the oldest tables whose names start with H20, ordered by RDB$RELATION_ID, and
        /// keeps the newest dbBackUpDays of them; with 10 such tables and 7 days, rows 0 to 2 are
        /// dropped. It goes through DataBaseRequestHandleCenter rather than the helper and runs
        /// after each successful backup.
        /// </summary>
        private void cleanDataBase()
        {
            DataTable dt = DataBaseRequestHandleCenter.Instance.localRequestDataTable(string.Format("select RDB$RELATION_Name FROM RDB$RELATIONS where RDB$RELATION_Name like 'H20%'  order by RDB$RELATION_ID asc"), null);
            if(dt!=null&&dt.Rows.Count>AppConfig.Instance.dbBackUpDays)
            {
                for (int lp = 0; lp < dt.Rows.Count-AppConfig.Instance.dbBackUpDays; lp++)
                {
                    string tableName = dt.Rows[lp][0].ToString().Trim();
                    if (!string.IsNullOrWhiteSpace(tableName))
                    {
                        DataBaseRequestHandleCenter.Instance.localRequestOk(string.Format("Drop Table {0}", tableName), null);
                    }
                }
            }
        }

        
        /// <summary>
        /// Backs up the live database through the Firebird service API to the given file, or to
        /// today's BackUpFileName when none is given, skipping limbo transactions. Errors are
        /// logged and give false; only a successful backup drops old H20 tables.
        /// </summary>
        public bool BackupDataBase(string backupFIlename="")
        {
            if (string.IsNullOrEmpty(backupFIlename))
            {
                backupFIlename = BackUpFileName;
            }
            FbBackup fbBackup = new FbBackup(DoNormeTec.ConnectionString);
            //  输出备份执行过程 
            fbBackup.Verbose = true;
            //  备份的选项： 忽略未决事务 
            fbBackup.Options = FbBackupFlags.IgnoreLimbo;

            fbBackup.BackupFiles.Add(new FbBackupFile(backupFIlename, null));
            bool retValue = true;
            try
            {
                //  执行备份操作 
                fbBackup.Execute();
            }
            catch (Exception ex)
            {
                retValue = false;
                Logger.Exception("备份出错", ex);
            }
            if (retValue)
            {
                Logger.Info(string.Format("{0},备份成功!", backupFIlename));
                cleanDataBase();
            }
            return retValue;
        }

        private void deleteFile(string fileName)
        {
            if (File.Exists(fileName))
            {
                File.Delete(fileName);
            }
        }

        /// <summary>
        /// Restores a backup into the helper's temp database with a 4096-byte page size, replacing
        /// any existing temp file; 2048 is passed as the backup file's size argument.
        /// </summary>
        public bool ReStoreDatabase(string backupfileNAME)
        {
            bool retValue = true;
            // The shadow is dropped before the restore. The restore goes into the temp database,
            // which is copied over the live file only when the restore succeeded.
            DoNormeTec.ExecuteNonQuery(string.Format("drop shadow 1 "), null);

            //执行还原
            FbRestore fbRestore = new FbRestore(DoNormeTec.TempConnectionString);
            fbRestore.BackupFiles.Add(new FbBackupFile(backupfileNAME, 2048));
            //  输出还原的执行过程 
            fbRestore.Verbose = true;
            //  如果数据库文件已经存在，则会覆盖 
            fbRestore.PageSize = 4096;
            fbRestore.Options = FbRestoreFlags.Replace | FbRestoreFlags.Create;
            try
            {
                //  执行还原恢复操作 
                fbRestore.Execute();
            }
            catch (Exception ex)
            {
                retValue=false;
                Logger.Exception("还原出错", ex);
            }
            // The copy also needs the temp file to exist; if the restore succeeded but left no
            // temp file, true is returned with the live file unchanged.
            if (retValue && File.Exists(DoNormeTec.TempFileName))
            {
                // The live file is replaced only after its connection is closed.
                DoNormeTec.Close();
                File.Copy(DoNormeTec.TempFileName, DoNormeTec.FileName, true);
                File.Delete(DoNormeTec.TempFileName);
            }
            return retValue;
        }
    }
}
