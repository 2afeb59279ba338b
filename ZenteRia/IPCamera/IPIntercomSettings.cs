/*
 * Maps the intercom settings onto config.ini with nothing cached: every property get reads the
 * file again and every set writes it at once, so two reads of terminals give two separate lists.
 * Lists are stored as a count key plus one numbered key per field and row.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SysaniaCommon;

namespace ZenteRia.IPCamera
{
    /// <summary>
    /// IP 对讲的设置，保存在 config.ini：[ipIntercom] 基本设置，[ipTerminal] 终端(编号,名称,IP)，
    /// [ipClient] 人员(编号,姓名,终端编号)；列表按 count 与 编号键+行号 存放
    /// </summary>
    public static class IPIntercomSettings
    {
        private static readonly string[] terminalKeys = { "no", "name", "ip" };
        private static readonly string[] clientKeys = { "no", "name", "terminal" };

        private static string file => Path.Combine(ApplicationFilePath.configPath, "config.ini");

        public static int port { get { return IniFileHelper.GetInt("ipIntercom", "port", 9600, file); } set { IniFileHelper.WriteInt("ipIntercom", "port", value, file); } }
        public static int callTimeout { get { return IniFileHelper.GetInt("ipIntercom", "callTimeout", 30, file); } set { IniFileHelper.WriteInt("ipIntercom", "callTimeout", value, file); } }
        public static List<string[]> terminals { get { return load("ipTerminal", terminalKeys); } set { save("ipTerminal", terminalKeys, value); } }
        public static List<string[]> clients { get { return load("ipClient", clientKeys); } set { save("ipClient", clientKeys, value); } }

        private static List<string[]> load(string section, string[] keys)
        {
            int count = IniFileHelper.GetInt(section, "count", 0, file);
            // Example: count 2 in [ipTerminal] gives rows {no1,name1,ip1} and {no2,name2,ip2}; a
            // missing key reads as "", and a missing count gives an empty list.
            return Enumerable.Range(1, count).Select(i => keys.Select(k => IniFileHelper.GetString(section, k + i, "", file)).ToArray()).ToList();
        }

        private static void save(string section, string[] keys, List<string[]> rows)
        {
            // Each row needs at least keys.Length entries. Keys left over from a longer earlier
            // list stay in the file but are ignored, since load stops at count.
            for (int i = 0; i < rows.Count; i++)
                for (int k = 0; k < keys.Length; k++)
                    IniFileHelper.WriteString(section, keys[k] + (i + 1), rows[i][k], file);
            IniFileHelper.WriteInt(section, "count", rows.Count, file);
        }
    }
}
