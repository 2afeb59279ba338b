/*
 * Base for password packets: getPsw pulls ten strings from the native packet by index, and
 * readbackPassword writes them into the ACCESS_PWD row for the device and PT value.
 */
using System;
using System.Collections.Generic;
using SysaniaCommon;
using System.Runtime.InteropServices;

namespace MidaNo.Package
{
    /// <summary>
    /// 密码报文的处理
    /// </summary>
    public abstract class PasswordPackage : AccessPackage
    {
        public PasswordPackage(Byte[] buffer) : base(buffer) { }

        protected void readbackPassword(List<string> pwd, Int32 bfinger = 0)
        {
            if (pwd.Count == 10)
            {
                // PSn takes pwd[2n-2] and BPn takes pwd[2n-1]; each is escaped and quoted, and a
                // null becomes an empty literal.
                localDataBase.localRequestOk(string.Format("update ACCESS_PWD set PS1='{0}', bp1='{1}',PS2='{2}',bp2='{3}',PS3='{4}',BP3='{5}', ps4='{6}',BP4='{7}',ps5='{8}',BP5='{9}' where PT={10} AND di={11}", escapeSql(pwd[0]), escapeSql(pwd[1]), escapeSql(pwd[2]), escapeSql(pwd[3]), escapeSql(pwd[4]), escapeSql(pwd[5]), escapeSql(pwd[6]), escapeSql(pwd[7]), escapeSql(pwd[8]), escapeSql(pwd[9]), bfinger, currentDevice.di), null);
            }
         
        }

        private static string escapeSql(string value)
        {
            // Doubling single quotes keeps the value inside its quoted SQL literal, e.g. a'b
            // becomes a''b.
            return value == null ? null : value.Replace("'", "''");
        }

        private string getPassword(Int32 i)
        {
            // Reads the ANSI string the native call returns for slot i.
            String pwd = Marshal.PtrToStringAnsi(ImportDll.GetDevicePassword(buffer, i));
            return pwd;
        }

        protected List<string> getPsw()
        {
            List<string> pwd = new List<string>();

            // Slots 0 to 9 are read in order, so the list always holds ten entries.
            for (Int32 i = 0; i < 10; i++)
            {
                pwd.Add(getPassword(i));
            }

            return pwd;
        }


    }
}
