using System;
using System.Data;
using System.IO;
using System.Windows.Forms;
using NormeTec;
using SysaniaCommon;

namespace ZenteRia
{
    /// <summary>
    /// 导出有效文件: writes the newer controllers' privilege tables to a file (DataSet XML with
    /// its schema), which ImportPriDataV2 reads back.
    /// </summary>
    public class ExporePriDataV2 : SimpleDialog
    {
        /// <summary>
        /// The tables of the file, in the order they are written back.
        /// </summary>
        public static readonly string[] tables = { "N_TIMEGROUP", "TUNNEL_TIME", "TUNNEL_SCHEDULE", "TUNNEL_HOLIDAY", "TUNNEL_HOLIDAY_IDS", "TUNNEL_PRI", "TUNNEL_COMBO", "TUNNEL_PASSWORD" };

        private Main handle;

        public ExporePriDataV2(Main maidHandler) : base("导出有效文件")
        {
            handle = maidHandler;
            addButtons("导出", (s, e) =>
            {
                SaveFileDialog dialog = new SaveFileDialog { Filter = "权限文件(*.xml)|*.xml" };
                if (dialog.ShowDialog() != DialogResult.OK)
                    return;
                // Busy first: the queued inserts are written before the tables are read.
                handle.doServerBusy(true);
                bool ok = export(dialog.FileName);
                handle.doServerFree(true);
                MessageBox.Show(this, ok ? "导出完成" : "导出失败");
                Close();
            });
        }

        public static bool export(string file)
        {
            DataSet ds = new DataSet("PriData");
            foreach (string name in tables)
            {
                DataTable dt = DataBaseRequestHandleCenter.Instance.localRequestDataTable("select * from " + name);
                dt.TableName = name;
                ds.Tables.Add(dt);
            }
            try
            {
                ds.WriteXml(file, XmlWriteMode.WriteSchema);
            }
            catch (Exception e)
            {
                Logger.Error("导出失败：" + e.Message);
                return false;
            }
            return true;
        }
    }
}
