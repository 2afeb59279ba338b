// Stand-in for ImportDll, the native UDP packet codec of the old access controllers, cabins and
// 4G access devices (the real DLL is not available). It keeps a plain byte layout of its own:
//   [0] package type, [1] device type, [2..9] device ident (Int64 LE), [10..13] firmware version
//   (Int32 LE), [14] sub package type, [15] count of events not yet read, [16..] payload.
// Structs travel as their Marshal layout (Sequential, Pack=1). Register and event packets carry a
// DEVICE_CONFIGURATION at 16 (events follow it), the manufacturer code is a UInt32 at 86, the
// AccessValid value byte at 26 and the sound page (big-endian) at 27-28, length at 29-30, data at 31.
// Send*/Set* build server->device packets in the buffer and return their length; Get* decode the
// same layout, so a device echoing a server packet is read back as sent. Reply type bytes are the
// MidaNo.PackageType codes (cards 0xF8, multi-card 0xF6, time groups 0xF4, passwords 0xF2/0xE6,
// reader 0xEE, finger 0xEC, finger data 0xEA, config 0xFC, 4G 0xD0/0xD2/0xD4/0xD6/0x15), 0x11 for the
// register code and 0xFA for control commands; 4G special settings carry their sub type at 14.
// Make* build the device->server packets a test playing a device needs.
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace MidaNo
{
    public static class ImportDll
    {
        public const int HeaderLength = 16;
        public const int ManufacturerCodeOffset = 86;
        public const int AccessValidOffset = 25;
        public const int SoundOffset = 27;
        const int PwdSize = 17;
        const byte ControlType = 0xFA, RegisterCodeType = 0x11, SpecialType = 0xD4;
        static readonly int CfgSize = Marshal.SizeOf(typeof(DEVICE_CONFIGURATION));
        public static readonly int EventOffset = HeaderLength + CfgSize;

        static readonly IntPtr configBlock = Marshal.AllocHGlobal(CfgSize);
        static readonly IntPtr soundBlock = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(SOUND_DATA)));
        static readonly IntPtr[] passwordBlocks = new IntPtr[10];

        #region layout helpers
        static byte[] toBytes<T>(T value)
        {
            int size = Marshal.SizeOf(typeof(T));
            IntPtr p = Marshal.AllocHGlobal(size);
            try
            {
                Marshal.StructureToPtr(value, p, false);
                byte[] b = new byte[size];
                Marshal.Copy(p, b, 0, size);
                return b;
            }
            finally { Marshal.FreeHGlobal(p); }
        }

        static T fromBytes<T>(byte[] b, int offset)
        {
            int size = Marshal.SizeOf(typeof(T));
            IntPtr p = Marshal.AllocHGlobal(size);
            try
            {
                Marshal.Copy(b, offset, p, size);
                return (T)Marshal.PtrToStructure(p, typeof(T));
            }
            finally { Marshal.FreeHGlobal(p); }
        }

        static int put(byte[] b, byte type, byte[] payload, int sub = -1)
        {
            b[0] = type;
            if (sub >= 0)
                b[14] = (byte)sub;
            payload.CopyTo(b, HeaderLength);
            return HeaderLength + payload.Length;
        }

        static int putSpecial<T>(byte[] b, int sub, T value)
        {
            return put(b, SpecialType, toBytes(value), sub);
        }

        static int putMany<T>(byte[] b, byte type, int n, T[] items)
        {
            int size = Marshal.SizeOf(typeof(T));
            byte[] payload = new byte[1 + n * size];
            payload[0] = (byte)n;
            for (int i = 0; i < n; i++)
                toBytes(items[i]).CopyTo(payload, 1 + i * size);
            return put(b, type, payload);
        }

        /// <summary>
        /// Copies up to max structs of the packet to p and returns their count.
        /// </summary>
        static int getMany<T>(byte[] b, int len, IntPtr p, int max)
        {
            int size = Marshal.SizeOf(typeof(T));
            int n = Math.Min(Math.Min(b[HeaderLength], max), (len - HeaderLength - 1) / size);
            if (n <= 0)
                return 0;
            Marshal.Copy(b, HeaderLength + 1, p, n * size);
            return n;
        }

        static int getSpecial<T>(byte[] b, int sub, ref T value)
        {
            if (b[14] != sub)
                return 0;
            value = fromBytes<T>(b, HeaderLength);
            return 1;
        }

        static int control(byte[] b, params int[] values)
        {
            byte[] payload = new byte[values.Length];
            for (int i = 0; i < values.Length; i++)
                payload[i] = (byte)values[i];
            return put(b, ControlType, payload);
        }

        static int passwords(byte[] b, byte type, int pt, string[] pwds)
        {
            byte[] payload = new byte[1 + pwds.Length * PwdSize];
            payload[0] = (byte)pt;
            for (int i = 0; i < pwds.Length; i++)
            {
                byte[] s = Encoding.ASCII.GetBytes(pwds[i] ?? "");
                Array.Copy(s, 0, payload, 1 + i * PwdSize, Math.Min(s.Length, PwdSize - 1));
            }
            return put(b, type, payload);
        }

        static IntPtr password(byte[] b, int i)
        {
            int start = HeaderLength + 1 + i * PwdSize, end = start;
            while (end < start + PwdSize - 1 && b[end] != 0)
                end++;
            lock (passwordBlocks)
            {
                if (passwordBlocks[i] != IntPtr.Zero)
                    Marshal.FreeHGlobal(passwordBlocks[i]);
                passwordBlocks[i] = Marshal.StringToHGlobalAnsi(Encoding.ASCII.GetString(b, start, end - start));
                return passwordBlocks[i];
            }
        }
        #endregion

        #region 解析
        public static int PreparePackage(byte[] b, int len)
        {
            return b != null && len >= HeaderLength && len <= b.Length ? 1 : 0;
        }

        public static byte GetDeviceType(byte[] b) { return b[1]; }
        public static int GetSubPackageType(byte[] b) { return b[14]; }
        public static long GetDeviceIdent(byte[] b) { return BitConverter.ToInt64(b, 2); }
        public static int GetFirmwareVersion(byte[] b) { return BitConverter.ToInt32(b, 10); }

        /// <summary>
        /// Takes the last unread event (the device pushes them first in, last out); 0 when none is left.
        /// </summary>
        public static int GetEvents(byte[] b, IntPtr p)
        {
            if (b[15] == 0)
                return 0;
            int size = Marshal.SizeOf(typeof(DEVICE_EVENT));
            b[15]--;
            Marshal.Copy(b, EventOffset + b[15] * size, p, size);
            return 1;
        }

        public static int GetCards_V4(byte[] b, int len, IntPtr p) { return getMany<CARD_INFO_V4>(b, len, p, 88); }
        public static int GetMultiCards(byte[] b, int len, IntPtr p) { return getMany<MULTICARD>(b, len, p, 32); }
        public static int GetWorkTime(byte[] b, int len, IntPtr p) { return getMany<TIMEGROUP>(b, len, p, 16); }
        public static int GetJLMWorkTime(byte[] b, int len, IntPtr p) { return getMany<JLMTIMEGROUP>(b, len, p, 4); }

        public static int GetNCards(byte[] b, ref NCARD c) { return getSpecial(b, 1, ref c); }
        public static int GetComboInfo(byte[] b, ref Combo_Info c) { return getSpecial(b, 3, ref c); }
        public static int GetComboGroup(byte[] b, ref COMBO_GROUP c) { return getSpecial(b, 4, ref c); }
        public static int GetNGroup(byte[] b, ref NGROUP c) { return getSpecial(b, 5, ref c); }
        public static int GetIpCamera(byte[] b, ref IPCamera c) { return getSpecial(b, 6, ref c); }
        public static int GetSepcailOp(byte[] b, int type, ref ACCESSSEPCIAL c) { return getSpecial(b, type, ref c); }

        public static int GetOutPutOpenDoor(byte[] b, ref byte group)
        {
            group = b[HeaderLength];
            return 1;
        }

        public static IntPtr GetPassword(byte[] b, int i) { return password(b, i); }
        public static IntPtr GetDevicePassword(byte[] b, int i) { return password(b, i); }
        public static int GetPasswordType(byte[] b) { return b[HeaderLength]; }

        public static int GetDeviceTunnel(byte[] b, byte[] tunnel)
        {
            Array.Copy(b, HeaderLength + 1, tunnel, 0, tunnel.Length);
            return b[HeaderLength];
        }

        public static int GetReaderMoton(byte[] b, byte[] retval)
        {
            Array.Copy(b, HeaderLength, retval, 0, retval.Length);
            return retval.Length;
        }

        public static bool GetFingerMoton(byte[] b, byte[] retval)
        {
            return GetReaderMoton(b, retval) > 0;
        }

        public static int GetFingerControl(byte[] b) { return b[HeaderLength]; }

        public static int GetFingerData(byte[] b, IntPtr p)
        {
            Marshal.Copy(b, HeaderLength, p, Marshal.SizeOf(typeof(FINGER_DATA)));
            return 1;
        }

        /// <summary>
        /// Decodes the sound page of the packet into the codec's block and returns the block;
        /// SendSoundData encodes the block back.
        /// </summary>
        public static IntPtr GetSoundBuffer(byte[] b)
        {
            SOUND_DATA s = new SOUND_DATA();
            s.SoundPage = (ushort)((b[SoundOffset] << 8) | b[SoundOffset + 1]);
            s.SoundLen = (ushort)Math.Min((b[SoundOffset + 2] << 8) | b[SoundOffset + 3], 1024);
            s.SoundData = new byte[1024];
            Array.Copy(b, SoundOffset + 4, s.SoundData, 0, Math.Min(s.SoundLen, b.Length - SoundOffset - 4));
            Marshal.StructureToPtr(s, soundBlock, false);
            return soundBlock;
        }

        /// <summary>
        /// Decodes the packet's DEVICE_CONFIGURATION into the codec's block and returns the block;
        /// SendNetConfigration sends the block.
        /// </summary>
        public static IntPtr ReadNetConfigration(byte[] b)
        {
            Marshal.Copy(b, HeaderLength, configBlock, CfgSize);
            return configBlock;
        }

        public static bool Clear4GAccessDeviceInfoOk(byte[] b, byte[] tunnel)
        {
            if (b[14] != 9)
                return false;
            for (int i = 0; i < tunnel.Length; i++)
                if (b[HeaderLength + i] != tunnel[i])
                    return false;
            return true;
        }
        #endregion

        #region 回复
        public static int SendDeviceEcho(byte[] b) { return HeaderLength; }

        /// <summary>
        /// Register acknowledgement: carries the device ident back as its register code.
        /// </summary>
        public static int SendDeviceRegisterCode(byte[] b) { return put(b, RegisterCodeType, BitConverter.GetBytes(GetDeviceIdent(b))); }

        public static int SendTimer(byte[] b)
        {
            DateTime n = DateTime.Now;
            return control(b, (int)OperationType.SynTime, n.Year - 2000, n.Month, n.Day, n.Hour, n.Minute, n.Second, (int)n.DayOfWeek);
        }

        public static int SendDeviceReadCommand(byte[] b) { return control(b, (int)OperationType.QUERYPARAM_COMMAND, (int)AccessRequestType.ReadingBack); }

        public static int SendNetConfigration(byte[] b)
        {
            b[0] = 0xFC;
            Marshal.Copy(configBlock, b, HeaderLength, CfgSize);
            return HeaderLength + CfgSize;
        }

        public static int SendSoundData(byte[] b)
        {
            SOUND_DATA s = (SOUND_DATA)Marshal.PtrToStructure(soundBlock, typeof(SOUND_DATA));
            b[SoundOffset] = (byte)(s.SoundPage >> 8);
            b[SoundOffset + 1] = (byte)s.SoundPage;
            b[SoundOffset + 2] = (byte)(s.SoundLen >> 8);
            b[SoundOffset + 3] = (byte)s.SoundLen;
            Array.Copy(s.SoundData, 0, b, SoundOffset + 4, s.SoundLen);
            return SoundOffset + 4 + s.SoundLen;
        }

        public static int SendControl(byte[] b, int op, int p1, int p2, int p3) { return control(b, op, p1, p2, p3); }
        public static int SendControlSpecial(byte[] b, int type, int p1, int p2, int p3) { return control(b, (int)RemoteControlType.AccessOutputCmd, type, p1, p2, p3); }
        public static int SendExOutput(byte[] b, int value) { return control(b, (int)RemoteControlType.OutputCommand, value); }
        public static int GetCardId(byte[] b, byte tunnel) { return control(b, (int)OperationType.READER_COMMAND, tunnel); }
        public static int ExSendFingerControl(byte[] b, int type, int id, byte fi, byte ti)
        {
            byte[] payload = new byte[7];
            payload[0] = (byte)type;
            BitConverter.GetBytes(id).CopyTo(payload, 1);
            payload[5] = fi;
            payload[6] = ti;
            return put(b, 0xF9, payload);
        }

        public static int SendReaderMoton(byte[] b, byte[] parm) { return put(b, 0xEE, parm); }
        public static int SendFingerMoton(byte[] b, byte[] parm) { return put(b, 0xEC, parm); }

        public static int SendCards_V4(byte[] b, int n, ref CARD_INFO_V4 info) { return putMany(b, 0xF8, 1, new[] { info }); }
        public static int SendCards_V4(byte[] b, int n, CARD_INFO_V4[] infos) { return putMany(b, 0xF8, n, infos); }
        public static int SendMultiCard(byte[] b, int n, ref MULTICARD info) { return putMany(b, 0xF6, 1, new[] { info }); }
        public static int SendMultiCardGroup(byte[] b, int n, MULTICARD[] infos) { return putMany(b, 0xF6, n, infos); }
        public static int SendWorkTime(byte[] b, int n, ref TIMEGROUP tg) { return putMany(b, 0xF4, 1, new[] { tg }); }
        public static int SendWorkTimeGroup(byte[] b, int n, TIMEGROUP[] tgs) { return putMany(b, 0xF4, n, tgs); }
        public static int SetJLMWorkTime(byte[] b, byte n, JLMTIMEGROUP[] tgs) { return putMany(b, 0xD6, n, tgs); }

        public static int SendFingerData(byte[] b, ref FINGER_DATA finger) { return put(b, 0xEA, toBytes(finger)); }

        public static int SendDevicePassword(byte[] b, string p1, string p2, string p3, string p4, string p5, string p6, string p7, string p8, string p9, string p10)
        {
            return passwords(b, 0xF2, 0, new[] { p1, p2, p3, p4, p5, p6, p7, p8, p9, p10 });
        }

        public static int SendFingerPassword(byte[] b, string p1, string p2, string p3, string p4, string p5, string p6, string p7, string p8, string p9, string p10)
        {
            return passwords(b, 0xE6, 0, new[] { p1, p2, p3, p4, p5, p6, p7, p8, p9, p10 });
        }

        public static int SetPassword(byte[] b, byte type, string p1, string p2, string p3, string p4, string p5, string p6, string p7, string p8, string p9, string p10)
        {
            return passwords(b, 0xD2, type, new[] { p1, p2, p3, p4, p5, p6, p7, p8, p9, p10 });
        }

        public static int SetDeviceTunnel(byte[] b, byte type, byte[] tunnel)
        {
            byte[] payload = new byte[1 + tunnel.Length];
            payload[0] = type;
            tunnel.CopyTo(payload, 1);
            return put(b, 0xD0, payload);
        }

        public static int SendNCards(byte[] b, int n, NCARD card) { return putSpecial(b, 1, card); }
        public static int SetOutPutOpenDoor(byte[] b, byte tunnel, byte seconds) { return put(b, SpecialType, new[] { tunnel, seconds }, 2); }
        public static int SetComboInfo(byte[] b, Combo_Info combo) { return putSpecial(b, 3, combo); }
        public static int SetComboGroup(byte[] b, COMBO_GROUP combo) { return putSpecial(b, 4, combo); }
        public static int SetNGroup(byte[] b, NGROUP group) { return putSpecial(b, 5, group); }
        public static int SetIpCamera(byte[] b, IPCamera camera) { return putSpecial(b, 6, camera); }
        public static int SetSepcailOp(byte[] b, byte type, ACCESSSEPCIAL sepcial) { return putSpecial(b, type, sepcial); }
        public static int Clear4GAccessDeviceInfo(byte[] b, byte[] tunnel) { return put(b, SpecialType, tunnel, 9); }

        /// <summary>
        /// access[0..3] go to bytes 25..28, so the value byte access[1] lies at 26.
        /// </summary>
        public static int setAccessValid(byte[] b, byte[] access)
        {
            b[0] = 0x15;
            access.CopyTo(b, AccessValidOffset);
            return AccessValidOffset + access.Length;
        }
        #endregion

        #region 设备端（测试用）
        /// <summary>
        /// A device->server packet of the given size with the header filled (poll, link).
        /// </summary>
        public static byte[] MakePackage(byte type, byte deviceType, long ident, int version = 0, int size = HeaderLength)
        {
            byte[] b = new byte[size];
            b[0] = type;
            b[1] = deviceType;
            BitConverter.GetBytes(ident).CopyTo(b, 2);
            BitConverter.GetBytes(version).CopyTo(b, 10);
            return b;
        }

        /// <summary>
        /// Register packet: header, configuration at 16 and the manufacturer code at 86.
        /// </summary>
        public static byte[] MakeRegister(byte type, byte deviceType, long ident, int version, DEVICE_CONFIGURATION config, uint code = 0)
        {
            byte[] b = MakePackage(type, deviceType, ident, version, ManufacturerCodeOffset + 4);
            toBytes(config).CopyTo(b, HeaderLength);
            BitConverter.GetBytes(code).CopyTo(b, ManufacturerCodeOffset);
            return b;
        }

        /// <summary>
        /// Event packet: header, configuration at 16, then the events in upload order.
        /// </summary>
        public static byte[] MakeEvents(byte type, byte deviceType, long ident, DEVICE_CONFIGURATION config, params DEVICE_EVENT[] events)
        {
            int size = Marshal.SizeOf(typeof(DEVICE_EVENT));
            byte[] b = MakePackage(type, deviceType, ident, 0, EventOffset + events.Length * size);
            toBytes(config).CopyTo(b, HeaderLength);
            for (int i = 0; i < events.Length; i++)
                toBytes(events[i]).CopyTo(b, EventOffset + i * size);
            b[15] = (byte)events.Length;
            return b;
        }
        #endregion
    }
}
