/*
 * Reads the version columns of a SERVERINFO row. It uses the row indexer directly, so a missing
 * column throws instead of giving "".
 */
using System.Data;

namespace ZenteRia.NewAccess.Model
{
    /// <summary>
    /// SERVERINFO 表中的版本信息
    /// </summary>
    public class ServerVersionInfo
    {
        public string version { get; set; }
        public string dbversion { get; set; }
        public string codeVersion { get; set; }

        public void fillData(DataRow row)
        {
            version = row["VERSION"].ToString();
            dbversion = row["DBVERSION"].ToString();
            codeVersion = row["CODEVERSION"].ToString();
        }
    }
}
