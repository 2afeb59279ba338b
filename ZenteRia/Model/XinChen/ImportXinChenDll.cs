using System;
using System.Runtime.InteropServices;

namespace ZenteRia.Model.XinChen
{
    /// <summary>
    /// P/Invoke bindings for Castle.dll. The DLL must be loadable at run time; otherwise the first
    /// call throws DllNotFoundException.
    /// </summary>
    public static class ImportXinChenDll
    {
        /// <summary>
        /// 连接信辰采集器
        /// </summary>
        /// <param name="ip">IP地址</param>
        /// <param name="Port">端口号</param>
        /// <returns>连接成功，返回Socket地址，否则返回错误代码 </returns>
        [DllImport("Castle.dll", ExactSpelling = true, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern short OpenDevice(string ip, int Port);

        /// <summary>
        /// 关闭设备
        /// </summary>
        /// <param name="m_Socket">Socket句柄</param>
        /// <returns>成功关闭，返回0，否则返回错误代码</returns>
        [DllImport("Castle.dll", ExactSpelling = true, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern short CloseDevice(int m_Socket);

        /// <summary>
        /// 远程开门
        /// </summary>
        /// <param name="m_Socket">Socket句柄</param>
        /// <param name="TerminalID">终端机号</param>
        /// <param name="DoorNum">门编号, 默认值1</param>
        /// <returns>成功开门，返回0，否则返回错误代码</returns>
        [DllImport("Castle.dll", ExactSpelling = true, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern short RemoteOpenDoor(int m_Socket, int TerminalID, int DoorNum = 1);

        /// <summary>
        /// 远程关门
        /// </summary>
        /// <param name="m_Socket">Socket句柄</param>
        /// <param name="TerminalID">终端机号</param>
        /// <param name="DoorNum">门编号, 默认值1</param>
        /// <returns>成功关门，返回0，否则返回错误代码</returns>
        [DllImport("Castle.dll", ExactSpelling = true, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern short RemoteCloseDoor(int m_Socket, int TerminalID, int DoorNum = 1);

        /// <summary>
        /// 复位，注意，此功能将关闭内部蜂鸣器。
        /// </summary>
        /// <param name="m_Socket">Socket句柄</param>
        /// <param name="TerminalID">终端机号</param>
        /// <returns>复位操作成功，返回0，否则返回错误代码</returns>
        [DllImport("Castle.dll", ExactSpelling = true, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern short ResetDoor(int m_Socket, int TerminalID);

        /// <summary>
        /// 设置时间
        /// </summary>
        /// <param name="m_Socket">Socket句柄</param>
        /// <param name="TerminalID">终端机号</param>
        /// <param name="i_Year">年</param>
        /// <param name="i_Month">月</param>
        /// <param name="i_Day">日</param>
        /// <param name="i_Hour">时</param>
        /// <param name="i_Minute">分</param>
        /// <param name="i_Second">秒</param>
        /// <param name="i_Week">星期</param>
        /// <returns>设置成功，返回0，否则返回错误代码</returns>  
        [DllImport("Castle.dll", ExactSpelling = true, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern short SetTime(int m_Socket, int TerminalID, int i_Year, int i_Month, int i_Day, int i_Hour,
            int i_Minute, int i_Second, int i_Week);


        /// <summary>
        /// 获取信辰采集器信息
        /// </summary>
        /// <param name="m_Socket">Socket句柄</param>
        /// <param name="TerminalID">终端机号</param>
        /// <param name="Info">指定用来存储读到参数的变量</param>
        /// <returns>获取信息成功，返回0，否则返回错误代码</returns>
        [DllImport("Castle.dll", ExactSpelling = true, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern short GetTerminalInfo(int m_Socket, int TerminalID, ref INFO Info);

        /// <summary>
        /// 获取记录数
        /// </summary>
        /// <param name="m_Socket">Socket句柄</param>
        /// <param name="TerminalID">终端机号</param>
        /// <param name="pRecordNum">指定用来存储记录数的变量</param>
        /// <returns>获取信息成功，返回0，否则返回错误代码</returns>
        [DllImport("Castle.dll", ExactSpelling = true, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern short GetRecordNum(int m_Socket, int TerminalID, ref int pRecordNum);

        /// <summary>
        /// 删除记录
        /// </summary>
        /// <param name="m_Socket">Socket句柄</param>
        /// <param name="TerminalID">终端机号</param>
        /// <returns>删除成功，返回0，否则返回错误代码</returns>
        [DllImport("Castle.dll", ExactSpelling = true, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern short DeleteAllLS(int m_Socket, int TerminalID);

        /// <summary>
        /// 读取记录
        /// </summary>
        /// <param name="m_Socket">Socket句柄</param>
        /// <param name="TerminalID">终端机号</param>
        /// <param name="Num">记录编号</param>
        /// <param name="trade">指定用来存储读到参数的变量</param>
        /// <returns>读取信息成功，返回0，否则返回错误代码</returns>
        [DllImport("Castle.dll", ExactSpelling = true, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern short GetLS(int m_Socket, int TerminalID, int Num, ref TRADE trade);

        /// <summary>
        /// 读取记录
        /// </summary>
        /// <param name="m_Socket">Socket句柄</param>
        /// <param name="TerminalID">终端机号</param>
        /// <param name="Num">记录编号</param>
        /// <param name="trade">指定用来存储读到参数的变量</param>
        /// <returns>读取信息成功，返回0，否则返回错误代码</returns>
        [DllImport("Castle.dll", ExactSpelling = true, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern short GetLS(int m_Socket, int TerminalID, int Num, IntPtr trade);

        /// <summary>
        /// Pack = 1 removes padding. The size is 40 bytes for the string plus 5 ints of 4 bytes
        /// each, 60 bytes in total, and it must match the native record.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct INFO
        {
            /// <summary>
            /// SizeConst counts the terminating null, so at most 39 characters fit.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 40)]
            public string DateTime;
            public int RecordNum;
            public int i_Ren;
            public int i_Suo;
            public int i_Fcalarm;
            public int i_Bs;
        }

        /// <summary>
        /// This struct has no StructLayout attribute, so it uses the default sequential layout and
        /// packing. Ints align to 4: DoorNum 0-3, CardID 4-34, Status 36-39, TrDate 40-50, TrTime
        /// 51-59, TerminalID 60-63, DeviceIP 64-163, 164 bytes in total.
        /// </summary>
        public struct TRADE
        {
            /// <summary>
            /// This field is private but still marshaled, so it keeps its 4 bytes at the start of
            /// the record.
            /// </summary>
            int DoorNum;
            /// <summary>
            /// At most 30 characters fit, because the null terminator takes one of the 31 bytes.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 31)]
            public string CardID;
            public int Status;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 11)]
            public string TrDate;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 9)]
            public string TrTime;
            public int TerminalID;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 100)]
            public string DeviceIP;
        }
    }
}
