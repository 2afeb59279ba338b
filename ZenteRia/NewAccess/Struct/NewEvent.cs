using System.Runtime.InteropServices;

namespace ZenteRia.NewAccess.Struct
{
    /// <summary>
    /// Pack = 1 with sequential layout makes the marshalled size the sum of its fields, with no
    /// padding between uint and ulong.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct NewEvent
    {
        /// <summary>
        /// 是否可用
        /// </summary>
        public byte flag;
        /// <summary>
        /// 设备ID
        /// </summary>
        public uint deviceId;
        /// <summary>
        /// 事件时间
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
        public byte[] eventTime;
        /// <summary>
        /// 触发事件
        /// </summary>
        public byte eventId;
        /// <summary>
        /// 人员ID
        /// </summary>
        public ulong personId;

        /// <summary>
        /// 状态
        /// </summary>
        public byte status;

        /// <summary>
        /// 备用字节
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)]
        public byte[] reserve;
        /// <summary>
        /// 校验位
        /// </summary>
        public byte checkSum;
    }
}
