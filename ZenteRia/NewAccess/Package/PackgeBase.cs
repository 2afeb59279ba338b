/*
 * Base for outgoing packages: each instance starts with its own fresh PackageHeader, and
 * subclasses fill a byte buffer whose last 4 bytes calcCrcFooter overwrites.
 */
using SysaniaCommon;
using System;
using System.Text;
namespace ZenteRia.NewAccess.Package
{
    public class PackgeBase
    {
        public PackgeBase()
        {
            this.header = new PackageHeader();
        }

        public PackageHeader header
        {
            get;set;
        }

        /// <summary>
        /// 计算CRC值
        /// </summary>
        /// <param name="data"></param>
        protected void calcCrcFooter(byte[] data)
        {
            // CRC32 covers every byte except the final 4, so this must run after all other bytes
            // are written.
            Array.Copy(BitConverter.GetBytes(CRC32.GetCRC32Str(data, 0, data.Length - 4)), 0, data, data.Length - 4, 4);
        }
    }
}
