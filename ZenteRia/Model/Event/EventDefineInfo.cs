/*
 * Copies one ED row's code, name and level from columns ET, ED and EK; Convert.ToInt32 throws if
 * ET or EK holds DBNull.
 */
using System;
using System.Data;

namespace ZenteRia.Model.Event
{
    /// <summary>
    /// 事件定义（ED 表的一行）
    /// </summary>
    public class EventDefineInfo
    {
        public int et { get; set; }

        public string ed { get; set; }

        public int ek { get; set; }

        public void fillData(DataRow row)
        {
            et = Convert.ToInt32(row["ET"]);
            ed = row["ED"].ToString();
            ek = Convert.ToInt32(row["EK"]);
        }
    }
}
