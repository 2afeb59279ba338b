using System.Runtime.InteropServices;

namespace ZenteRia.NewAccess.Struct
{
    /// <summary>
    /// 时间组件记录表
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct NewTimeGroup
    {
        /// <summary>
        /// 是否可用
        /// </summary>
        public byte flag;

        /// <summary>
        /// 表示该开始时间从哪天进行使用
        /// </summary>
        public TimeItem t1;
        /// <summary>
        /// The time items are stored inline in order t1 to t4, and any change to TimeItem changes
        /// the size of every group.
        /// </summary>
        public TimeItem t2;

        public TimeItem t3;
        /// <summary>
        /// 表示该开始时间在一天内的哪个时间段生效
        /// </summary>
        public TimeItem t4;
    }
}
