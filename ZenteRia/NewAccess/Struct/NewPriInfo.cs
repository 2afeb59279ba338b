using System.Runtime.InteropServices;

namespace ZenteRia.NewAccess.Struct
{
    /// <summary>
    /// 基础权限数据源结构
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct NewPriInfo
    {
        /// <summary>
        /// 索引 是否有人员权限数据
        /// </summary>
        public byte flag;

        /// <summary>
        /// 卡号
        /// </summary>

        public uint cardNo;

        /// <summary>
        /// 指纹特征值
        /// </summary>
        public uint fingerCrc;

        /// <summary>
        /// 姓名
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 11)]
        public string name;

        /// <summary>
        /// 密码
        /// </summary>

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 4)]
        public string password;

        /// <summary>
        /// 权限到期时间/有效期 YY MM DD
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
        public byte[] expireDate;

        /// <summary>
        /// 节假日索引 1-32
        /// </summary>
        public byte holidayIndex;

        /// <summary>
        /// 时间段索引
        /// </summary>
        public byte ScheduleIndex;

        /// <summary>
        /// 开门类型
        /// </summary>
        public byte unlockType;

        /// <summary>
        /// 备用字节 29个
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 29)]
        public byte[] reserve;

        /// <summary>
        /// 校验位
        /// </summary>
        public byte checkSum;
    }
}
