using System.Runtime.InteropServices;

namespace ZenteRia.NewAccess.Struct
{
    /// <summary>
    /// 单个节假日基础数据结构
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct HolidayItem
    {
        /// <summary>
        /// 当天日期 YY MM dd
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
        public byte[] date;

        /// <summary>
        /// 时段组索引
        /// </summary>
        public byte timeGroupIndex;

        /// <summary>
        /// 备用字节1 2
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
        public byte[] reserve;

        /// <summary>
        /// 校验位
        /// </summary>
        public byte checkSum;
    }
}
