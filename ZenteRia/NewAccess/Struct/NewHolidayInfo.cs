using System.Runtime.InteropServices;

namespace ZenteRia.NewAccess.Struct
{
    /// <summary>
    /// 完整的节假日数据结构
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct NewHolidayInfo
    {
        /// <summary>
        /// 是否可用
        /// </summary>
        public byte flag;

        /// <summary>
        /// 节假日项(最大64个节假日)
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
        public HolidayItem[] items;
    }
}
