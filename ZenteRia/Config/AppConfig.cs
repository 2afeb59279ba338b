/*
 * Exposes each [app] setting as an integer in the INI file through IniFileHelper, with a default
 * for each key. Every get reads the file and every set writes it, with no caching. Instance is the
 * only object, and init must run before any property is touched, because until then fileName is
 * null and that null is passed to every IniFileHelper call.
 */
using SysaniaCommon;

namespace ZenteRia.Config
{
    /// <summary>
    /// 服务器程序配置，保存在 config.ini 的 [app] 节；每个属性赋值后立即写回文件
    /// </summary>
    public class AppConfig
    {
        private const string Section = "app";
        private string fileName;

        /// <summary>
        /// The constructor is private, so all callers share this one instance and its single file
        /// path.
        /// </summary>
        public static readonly AppConfig Instance = new AppConfig();

        private AppConfig()
        {
        }

        //初始化参数,加载配置文件
        public void init(string fileName)
        {
            // Only the path is stored here. Because every property reads the file on access, edits
            // made to the file later show up on the next get.
            this.fileName = fileName;
        }

        private int get(string key, int defaultValue)
        {
            // Every property passes through get and set, so all values, booleans included, are
            // stored as integers.
            return IniFileHelper.GetInt(Section, key, defaultValue, fileName);
        }

        private void set(string key, int value)
        {
            IniFileHelper.WriteInt(Section, key, value, fileName);
        }

        /// <summary>
        /// A true value is written as 1, and any nonzero value reads back as true, so a file value
        /// of 2 also means true.
        /// </summary>
        public bool DebugModel { get { return get("DebugModel", 0) != 0; } set { set("DebugModel", value ? 1 : 0); } }
        public bool uploadDahuaAccess { get { return get("uploadDahuaAccess", 0) != 0; } set { set("uploadDahuaAccess", value ? 1 : 0); } }
        public int otherPlatformType { get { return get("otherPlatformType", 0); } set { set("otherPlatformType", value); } }
        /// <summary>
        /// Unlike most keys, which default to 0, dahuaPort, dbBackUpDays and
        /// groupCenterVerifySeconds fall back to 9500, 30 and 60 when the file lacks them.
        /// </summary>
        public int dahuaPort { get { return get("dahuaPort", 9500); } set { set("dahuaPort", value); } }
        public int dbBackUpDays { get { return get("dbBackUpDays", 30); } set { set("dbBackUpDays", value); } }
        public int groupCenterVerifySeconds { get { return get("groupCenterVerifySeconds", 60); } set { set("groupCenterVerifySeconds", value); } }
        public bool ValidAccess { get { return get("ValidAccess", 0) != 0; } set { set("ValidAccess", value ? 1 : 0); } }
        public bool ValidCabin { get { return get("ValidCabin", 0) != 0; } set { set("ValidCabin", value ? 1 : 0); } }
        public int AccessDevA { get { return get("AccessDevA", 0); } set { set("AccessDevA", value); } }
        public int AccessDevB { get { return get("AccessDevB", 0); } set { set("AccessDevB", value); } }
        public int AccessDevC { get { return get("AccessDevC", 0); } set { set("AccessDevC", value); } }
        public int AccessDevD { get { return get("AccessDevD", 0); } set { set("AccessDevD", value); } }
        /// <summary>
        /// AccessDevS and AccessDevS6 default to 5 and 6, while AccessDevA through AccessDevD
        /// default to 0.
        /// </summary>
        public int AccessDevS { get { return get("AccessDevS", 5); } set { set("AccessDevS", value); } }
        public int AccessDevS6 { get { return get("AccessDevS6", 6); } set { set("AccessDevS6", value); } }
    }
}
