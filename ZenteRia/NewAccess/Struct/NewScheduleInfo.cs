/*
 * Marshals as a packed 16-byte record: a flag, seven single bytes, seven reserved bytes and a
 * checksum, with no padding since Pack is 1.
 */
using System.Runtime.InteropServices;

namespace ZenteRia.NewAccess.Struct
{
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct NewScheduleInfo
    {
        public byte flag;

        public byte d1;
        public byte d2;
        public byte d3;
        public byte d4;
        public byte d5;
        public byte d6;
        public byte d8;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 7)]
        public byte[] reserve;

        public byte checkSum;
    }
}
