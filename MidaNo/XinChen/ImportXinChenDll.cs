/*
 * Declares the entry points of the native Castle.dll and the two record layouts it fills in. Every
 * function uses the cdecl calling convention and ANSI strings and returns an Int16. OpenDevice
 * takes an address and a port. Every other function takes an Int32 m_Socket first, and all but
 * CloseDevice also take a TerminalID.
 */
using System;
using System.Runtime.InteropServices;
namespace MidaNo.XinChen
{
    public static class ImportXinChenDll
    {
        /// <summary>
        /// Pack = 1 gives a 60-byte block: a 40-byte ANSI buffer for DateTime followed by five
        /// four-byte integers with no padding.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct INFO
        {
            [MarshalAs(UnmanagedType.ByValTStr,  SizeConst = 40)]
            public string DateTime;
            public Int32 RecordNum;
            public Int32 i_Ren;
            public Int32 i_Suo;
            public Int32 i_Fcalarm;
            public Int32 i_Bs;
        }

        /// <summary>
        /// Unlike INFO, this struct uses default packing, so an Int32 that follows an odd-length
        /// string buffer is aligned to a four-byte boundary. DoorNum takes bytes 0 to 3 and CardID
        /// bytes 4 to 34, so Status starts at offset 36 rather than 35.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct TRADE
        {
            /// <summary>
            /// Being private, this field cannot be read from managed code, but it still fills the
            /// first four bytes and keeps every later field at its native offset.
            /// </summary>
            private Int32 DoorNum;
            [MarshalAs(UnmanagedType.ByValTStr,SizeConst = 31)]
            public string CardID;
            public Int32 Status;
            [MarshalAs(UnmanagedType.ByValTStr,  SizeConst = 11)]
            public string TrDate;
            [MarshalAs(UnmanagedType.ByValTStr,  SizeConst = 9)]
            public string TrTime;
            public Int32 TerminalID;
            [MarshalAs(UnmanagedType.ByValTStr,  SizeConst = 100)]
            public string DeviceIP;
        }
        /// <summary>
        /// ExactSpelling = true makes the runtime look up this exact export name without trying an
        /// A or W suffix.
        /// </summary>
        [DllImport("Castle.dll", CallingConvention = CallingConvention.Cdecl, ExactSpelling = true,  EntryPoint = "OpenDevice", CharSet = CharSet.Ansi)]
        public static extern Int16 OpenDevice(string ip,Int32 Port);
        [DllImport("Castle.dll", CallingConvention = CallingConvention.Cdecl, ExactSpelling = true,  EntryPoint = "CloseDevice", CharSet = CharSet.Ansi)]
        public static extern Int16 CloseDevice(Int32 m_Socket);
        /// <summary>
        /// Because of the default argument, a call that leaves out DoorNum passes 1;
        /// RemoteCloseDoor works the same way.
        /// </summary>
        [DllImport("Castle.dll", CallingConvention = CallingConvention.Cdecl, ExactSpelling = true,  EntryPoint = "RemoteOpenDoor", CharSet = CharSet.Ansi)]
        public static extern Int16 RemoteOpenDoor(Int32 m_Socket, Int32 TerminalID, Int32 DoorNum = 1);
        [DllImport("Castle.dll", CallingConvention = CallingConvention.Cdecl, ExactSpelling = true,  EntryPoint = "RemoteCloseDoor", CharSet = CharSet.Ansi)]
        public static extern Int16 RemoteCloseDoor(Int32 m_Socket, Int32 TerminalID, Int32 DoorNum = 1);
        [DllImport("Castle.dll", CallingConvention = CallingConvention.Cdecl, ExactSpelling = true,  EntryPoint = "ResetDoor", CharSet = CharSet.Ansi)]
        public static extern Int16 ResetDoor(Int32 m_Socket, Int32 TerminalID);
        [DllImport("Castle.dll", CallingConvention = CallingConvention.Cdecl, ExactSpelling = true,  EntryPoint = "SetTime", CharSet = CharSet.Ansi)]
        public static extern Int16 SetTime(Int32 m_Socket, Int32 TerminalID, Int32 i_Year, Int32 i_Month, Int32 i_Day, Int32 i_Hour, Int32 i_Minute, Int32 i_Second, Int32 i_Week);
        [DllImport("Castle.dll", CallingConvention = CallingConvention.Cdecl, ExactSpelling = true,  EntryPoint = "GetTerminalInfo", CharSet = CharSet.Ansi)]
        public static extern Int16 GetTerminalInfo(Int32 m_Socket, Int32 TerminalID, ref INFO Info);
        [DllImport("Castle.dll", CallingConvention = CallingConvention.Cdecl, ExactSpelling = true,  EntryPoint = "GetRecordNum", CharSet = CharSet.Ansi)]
        public static extern Int16 GetRecordNum(Int32 m_Socket, Int32 TerminalID, ref Int32 pRecordNum);
        [DllImport("Castle.dll", CallingConvention = CallingConvention.Cdecl, ExactSpelling = true,  EntryPoint = "DeleteAllLS", CharSet = CharSet.Ansi)]
        public static extern Int16 DeleteAllLS(Int32 m_Socket, Int32 TerminalID);
        /// <summary>
        /// Both GetLS overloads bind the same export. This one copies a single TRADE in and back
        /// out automatically. The IntPtr overload below leaves the caller to supply the buffer, at
        /// least Marshal.SizeOf(typeof(TRADE)) bytes, and to read it back.
        /// </summary>
        [DllImport("Castle.dll", CallingConvention = CallingConvention.Cdecl, ExactSpelling = true,  EntryPoint = "GetLS", CharSet = CharSet.Ansi)]
        public static extern Int16 GetLS(Int32 m_Socket, Int32 TerminalID, Int32 Num, ref TRADE trade);
        [DllImport("Castle.dll", CallingConvention = CallingConvention.Cdecl, ExactSpelling = true,  EntryPoint = "GetLS", CharSet = CharSet.Ansi)]
        public static extern Int16 GetLS(Int32 m_Socket, Int32 TerminalID, Int32 Num, IntPtr trade);
    }
}
