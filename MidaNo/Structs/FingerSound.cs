/*
 * Describes the packed units in which fingerprint templates and sound, firmware or LED data are
 * carried. FINGER_DATA decodes its Segment byte: the high bit selects the template format and the
 * low seven bits give a zero-based segment index. isFinished uses both parts to detect the last
 * segment. SOUND_DATA holds a 1024-byte page with setters for its page number and length.
 */
using System.Runtime.InteropServices;

namespace MidaNo
{
    /// <summary>
    /// 指纹模板分段（每段 128 字节）。Segment 低 7 位为段号，最高位表示新格式（640 字节，5 段），否则旧格式（512 字节，4 段）
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct FINGER_DATA
    {
        public int Owner;
        public byte Segment;
        public int tunnel;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 128)]
        public byte[] Template;

        public bool newFinger()
        {
            return (Segment & 0x80) != 0;
        }

        public int getMaxSegment()
        {
            // Segment indices are zero-based, so five segments end at 4 and four segments end at
            // 3.
            return newFinger() ? 4 : 3;
        }

        public int getRealSegment()
        {
            return Segment & 0x7F;
        }

        public bool isFinished()
        {
            // For example, 0x84 is new format index 4 and is finished, while 0x04 is old format
            // index 4, which is not 3, so it is not finished. Because the test is equality, an
            // index past the last never counts as finished.
            return getRealSegment() == getMaxSegment();
        }
    }

    /// <summary>
    /// 语音/固件/LED 数据页，SoundPage 以 64 字节为单位
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct SOUND_DATA
    {
        public ushort SoundPage;
        public ushort SoundLen;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1024)]
        public byte[] SoundData;

        /// <summary>
        /// These setters change the struct in place, so they must be called on the stored variable
        /// rather than on a copy.
        /// </summary>
        public void updateSoundLen(ushort len)
        {
            SoundLen = len;
        }

        public void updateSoundPage(ushort page)
        {
            SoundPage = page;
        }
    }
}
