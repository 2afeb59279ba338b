/*
 * Base for insert commands. It replaces the generic parameter parsing with one that pairs the
 * column names with the bracketed values, and it reads the device id from those pairs rather than
 * from a where condition. handleFactory is sealed and delegates to handleInsert, so subclasses
 * supply only the table name, the default column order and the insert logic.
 */
using System.Collections.Generic;
using SysaniaCommon.Text;
using MidaNo.Message;
using SysaniaCommon;
using ZenteRia.Model.RequestFactory;

namespace MidaNo.RequestFactory.Client
{
    public abstract class InsertRequestFactoryBase:ClientRequestFactoryBase
    {
        public InsertRequestFactoryBase(InputSqlNoInqueryMessage message) : base(message)
        {
            tableItems = new List<string>();
        }
       
        protected List<string> tableItems { get; private set; }

        /// <summary>
        /// 插入命令表名
        /// </summary>
        protected abstract string tableName{get;}

        public sealed override void handleFactory()
        {
            handleInsert();
        }
        /// <summary>
        /// 处理插入
        /// </summary>
        protected abstract void handleInsert();
        /// <summary>
        /// 添加插入语句中的项
        /// </summary>
        protected abstract void addTableItems();
        /// <summary>
        /// Runs inside the Parms getter after the dictionary is created, so the Parms.Add calls
        /// below reach that same dictionary instead of re-entering parsing.
        /// </summary>
        protected override void getParms()
        {
            if (!string.IsNullOrWhiteSpace(tableName))
            {
                string strTableItems = RegexPlus.getTextInBracketsAfterCondtion(cmd, tableName);
                string strValues = RegexPlus.getTextInBracketsAfterCondtion(cmd, "values");
                string[] valuesItems = strValues.Split(new char[] { ',' });
                if (string.IsNullOrWhiteSpace(strTableItems))
                {
                    // With no column list, the subclass's default column order is used, and the
                    // value count must match it exactly.
                    addTableItems();
                    if (tableItems.Count == valuesItems.Length)
                    {
                        for (int i = 0; i < tableItems.Count; i++)
                        {
                            // Each value is trimmed of spaces and then of single quotes, so " '5'
                            // " becomes 5.
                            Parms.Add(tableItems[i].Trim(), valuesItems[i].Trim().Trim(new char[] { '\'' }));
                        }
                    }
                    else
                    {
                        // A count mismatch throws instead of pairing partially. A comma inside a
                        // quoted value also splits, and the resulting count is off by one.
                        throw new SysaniaExceptionNotExit(string.Format("{0}表的项数据不符",tableName));
                    }
                }
                else
                {
                    string[] keyItems = strTableItems.Split(new char[] { ',' });

                    if (keyItems.Length == valuesItems.Length)
                    {
                        for (int i = 0; i < keyItems.Length; i++)
                        {
                            // A repeated column name makes Dictionary.Add throw.
                            Parms.Add(keyItems[i].Trim(), valuesItems[i].Trim().Trim(new char[] { '\'' }));
                        }
                    }
                    else
                    {
                        throw new SysaniaExceptionNotExit(string.Format("{0}表的插入项数据不符",tableName));
                    }
                }
            }
        }
        /// <summary>
        /// Inserts carry di as a column value, so the device id comes from the parsed parameters
        /// rather than from the where clause.
        /// </summary>
        protected override string getDeviceStr()
        {
            return getParmsValue("di");
        }
    }
}
