// Stand-in for the device codec's encrypt function as the TCP access controllers' frame header uses
// it (the real DLL is not available): XTEA, 32 rounds, on one 8-byte block with a 16-byte key,
// words little-endian, in place. ZenteRia.NewAccess calls it from a namespace that cannot see MidaNo.ImportDll.
using System;

namespace ZenteRia.NewAccess.Struct
{
    public static class ImportDll
    {
        public static void encrypt(byte[] data, byte[] key)
        {
            uint v0 = BitConverter.ToUInt32(data, 0), v1 = BitConverter.ToUInt32(data, 4), sum = 0;
            const uint delta = 0x9E3779B9;
            for (int i = 0; i < 32; i++)
            {
                v0 += (((v1 << 4) ^ (v1 >> 5)) + v1) ^ (sum + BitConverter.ToUInt32(key, (int)(sum & 3) * 4));
                sum += delta;
                v1 += (((v0 << 4) ^ (v0 >> 5)) + v0) ^ (sum + BitConverter.ToUInt32(key, (int)(sum >> 11 & 3) * 4));
            }
            Array.Copy(BitConverter.GetBytes(v0), 0, data, 0, 4);
            Array.Copy(BitConverter.GetBytes(v1), 0, data, 4, 4);
        }
    }
}
