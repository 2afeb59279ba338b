/*
 * Replaces the tables named in ExporePriDataV2.tables with those of a chosen DataSet XML file.
 * After confirmation the server is set busy and import runs. On failure the server is freed again;
 * on success it stays busy and needRestart tells the caller to restart. import clears the tables,
 * refills them in list order and moves identity columns past the imported ids.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using NormeTec;
using SysaniaCommon;

namespace ZenteRia
{
    /// <summary>
    /// 导入有效文件: replaces the privilege tables with those of a file written by
    /// ExporePriDataV2; after a success Main restarts the program.
    /// </summary>
    public class ImportPriDataV2 : SimpleDialog
    {
        public bool needRestart = false;
        private Main handle;

        public ImportPriDataV2(Main maidHandler) : base("导入有效文件")
        {
            handle = maidHandler;
            addButtons("导入", (s, e) =>
            {
                OpenFileDialog dialog = new OpenFileDialog { Filter = "权限文件(*.xml)|*.xml" };
                if (dialog.ShowDialog() != DialogResult.OK)
                    return;
                if (MessageBox.Show(this, "导入将覆盖现有权限数据，完成后程序自动重启，是否继续？", "确认", MessageBoxButtons.YesNo) == DialogResult.No)
                    return;
                handle.doServerBusy(true);
                needRestart = import(dialog.FileName);
                if (!needRestart)
                    handle.doServerFree(true);
                MessageBox.Show(this, needRestart ? "导入成功，程序将重启" : "导入失败");
                Close();
            });
        }

        public static bool import(string file)
        {
            DataSet ds = new DataSet();
            try
            {
                // A file that fails to read returns false before anything is deleted.
                ds.ReadXml(file, XmlReadMode.ReadSchema);
            }
            catch (Exception e)
            {
                Logger.Error("导入失败：" + e.Message);
                return false;
            }
            DataBaseRequestHandleCenter db = DataBaseRequestHandleCenter.Instance;
            bool result = true;
            foreach (string name in Enumerable.Reverse(ExporePriDataV2.tables))
                result &= ds.Tables.Contains(name) && db.localRequestOk("delete from " + name);
            foreach (string name in ExporePriDataV2.tables)
            {
                if (!result)
                    break;
                DataTable dt = ds.Tables[name];
                List<string> columns = dt.Columns.Cast<DataColumn>().Select(c => c.ColumnName).ToList();
                // Example: columns A and B of table T give "insert into T(A,B) values(@A,@B)",
                // with the names taken from the file's schema.
                string sql = string.Format("insert into {0}({1}) values(@{2})", name, string.Join(",", columns), string.Join(",@", columns));
                foreach (DataRow dr in dt.Rows)
                    result &= db.localRequestOk(sql, columns.ToDictionary(c => c, c => dr[c]));

                // Rows keep their ids: identity columns go on after the highest one.
                foreach (DataRow identity in db.localRequestDataTable("select trim(rdb$field_name) from rdb$relation_fields where rdb$relation_name=@name and rdb$identity_type is not null",
                    new Dictionary<string, object> { { "name", name } }).Rows)
                {
                    // coalesce makes an empty table give 1, while ids up to 57 give 58. The
                    // outcome of the restart is not added to result.
                    DataTable max = db.localRequestDataTable(string.Format("select coalesce(max({0}),0)+1 from {1}", identity[0], name));
                    db.localRequestOk(string.Format("alter table {0} alter column {1} restart with {2}", name, identity[0], max.Rows[0][0]));
                }
            }
            return result;
        }
    }
}
