using System.ComponentModel;
using System.Runtime.InteropServices;



namespace ZenteRia.Model
{
    /// <summary>
    /// All three fields start at offset 0, so they are three views of the same 4 bytes. Writing one
    /// changes the others.
    /// </summary>
    [StructLayout(LayoutKind.Explicit)]
    public struct Anonymous1
    {
        [FieldOffset(0)]
        public Anonymous2 S_un_b;
        [FieldOffset(0)]
        public Anonymous3 S_un_w;
        [FieldOffset(0)]
        public uint S_addr;
    }
    /// <summary>
    /// Field order sets the byte order inside the overlay, so the four bytes must stay in this
    /// sequence.
    /// </summary>
    public struct Anonymous2
    {
        public byte s_b1;
        public byte s_b2;
        public byte s_b3;
        public byte s_b4;
    }
    /// <summary>
    /// Two 16-bit halves: s_w1 covers bytes 0-1 and s_w2 covers bytes 2-3.
    /// </summary>
    public struct Anonymous3
    {
        public ushort s_w1;
        public ushort s_w2;
    }
    /// <summary>
    /// 设备报警类型 ，属于 iotData的
    /// </summary>
    public enum DeviceType
    {
        /// <summary>
        /// A门机 B门机设备
        /// </summary>
        CabinDevice = 0,
        /// <summary>
        /// XK门机 XJ门机 JLM门机  LOCK门机 设备
        /// </summary>
        AccessDevice = 1,
        /// <summary>
        /// 新门禁系统
        /// </summary>
        NewAccess = 2,

        /// <summary>
        /// 信辰柜员机
        /// </summary>
        XinChenCabinController = 16,

        /// <summary>
        /// 恒银柜员机
        /// </summary>
        HYCabinController = 17,

        /// <summary>
        /// 御康柜员机
        /// </summary>
        YKCabinController = 18,
    }
    /// <summary>
    /// 门类型
    /// </summary>
    public enum DoorType
    {
        /// <summary>
        /// 禁用
        /// </summary>
        [Description("禁用")]
        Disable = 0,
        /// <summary>
        /// 加钞间门 1
        /// </summary>
        [Description("加钞间门1")]
        CashLocker = 1,
        /// <summary>
        /// A(外)门 进 方向
        /// </summary>
        [Description("A(外)门进方向")]
        Ain = 2,
        /// <summary>
        /// A(外)门 出 方向
        /// </summary>
        [Description("A(外)门出方向")]
        Aout = 3,
        /// <summary>
        /// B(内)门 进 方向
        /// </summary>
        [Description("B(内)门进方向")]
        Bin = 4,
        /// <summary>
        /// B(内)门 出 方向
        /// </summary>
        [Description("B(内)门出方向")]
        Bout = 5,
        /// <summary>
        /// C门 进 方向
        /// </summary>
        [Description("C门进方向")]
        Cin = 6,
        /// <summary>
        /// C门 出 方向
        /// </summary>
        [Description("C门出方向")]
        Cout = 7,
        /// <summary>
        /// D门 进 方向
        /// </summary>
        [Description("D门进方向")]
        Din = 8,
        /// <summary>
        /// D门 出 方向
        /// </summary>
        [Description("D门出方向")]
        Dout = 9,
        /// <summary>
        /// 加钞间门 3
        /// </summary>
        [Description("加钞间门3")]
        SmartLocker = 10,
        /// <summary>
        /// 卷帘门A
        /// </summary>
        [Description("A卷帘门")]
        JLMLockerA = 11,
        /// <summary>
        /// 卷帘门B
        /// </summary>
        [Description("B卷帘门")]
        JLMLockerB = 12,
        /// <summary>
        /// 卷帘门C
        /// </summary>
        [Description("C卷帘门")]
        JLMLockerC = 13,
        /// <summary>
        /// 卷帘门D
        /// </summary>
        [Description("D卷帘门")]
        JLMLockerD = 14,
        /// <summary>
        /// 加钞间门 2
        /// </summary>
        [Description("加钞间门2")]
        SmartIC = 15,
    }
}
