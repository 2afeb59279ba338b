/*
 * Describes device network settings in a packed layout. in_addr holds one IPv4 address as a
 * four-byte integer and converts to and from IPAddress. ReadingDllStruct copies the structure
 * behind the pointer returned by ImportDll.ReadNetConfigration into a managed
 * DEVICE_CONFIGURATION. Equals compares a configuration either with a DeviceBase record, using
 * address text, or with another configuration, using raw integers. getUpdateString writes the name
 * and addresses back to the device table.
 */
using System;
using System.Net;
using System.Runtime.InteropServices;

namespace MidaNo
{
    /// <summary>
    /// IPv4 地址（4 字节，网络字节序）
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct in_addr
    {
        public Anonymous1 S_un;

        public in_addr(IPAddress address)
        {
            S_un = new Anonymous1();
            // GetAddressBytes yields the octets in network order, and ToUInt32 reads them in
            // machine order. The bytes in memory therefore stay in network order, and getIPAddress
            // restores the same address. For an IPv6 address only the first four bytes are kept.
            S_un.S_addr = BitConverter.ToUInt32(address.GetAddressBytes(), 0);
        }

        public string getIPAddress()
        {
            // BitConverter.GetBytes reverses the conversion in the constructor, so an address
            // a.b.c.d survives the round trip unchanged.
            return new IPAddress(BitConverter.GetBytes(S_un.S_addr)).ToString();
        }
    }

    /// <summary>
    /// 设备网络配置
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
    public struct DEVICE_CONFIGURATION
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        public string DeviceName;
        public byte AutoPAddr;
        public in_addr MyPAddr;
        public in_addr SubNetMask;
        public in_addr GatePAddr;
        public in_addr ServerPAddr;
        public ushort ServerPort;
        public ushort MyHAddr;

        /// <summary>
        /// 与设备对象（名称、IP、掩码、网关）或另一配置（名称；非自动获取时再比较地址）比较
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj is DeviceBase)
            {
                var dev = (DeviceBase)obj;
                // The comparison is against the dotted text of each address, so the DeviceBase
                // strings must use the same dotted form that IPAddress.ToString produces.
                return (DeviceName ?? "") == (dev.deviceName ?? "") && MyPAddr.getIPAddress() == dev.ip
                    && SubNetMask.getIPAddress() == dev.mask && GatePAddr.getIPAddress() == dev.gateway;
            }
            if (obj is DEVICE_CONFIGURATION)
            {
                var cfg = (DEVICE_CONFIGURATION)obj;
                if ((DeviceName ?? "") != (cfg.DeviceName ?? ""))
                    return false;
                // When either side has a nonzero AutoPAddr, the names alone decide equality.
                // Otherwise the own address, mask and gateway must match as raw integers.
                // ServerPAddr, ServerPort and MyHAddr are never compared.
                return AutoPAddr > 0 || cfg.AutoPAddr > 0 || (MyPAddr.S_un.S_addr == cfg.MyPAddr.S_un.S_addr
                    && SubNetMask.S_un.S_addr == cfg.SubNetMask.S_un.S_addr && GatePAddr.S_un.S_addr == cfg.GatePAddr.S_un.S_addr);
            }
            return false;
        }

        public override int GetHashCode()
        {
            // Two equal configurations always have the same name, with null read as empty, so
            // hashing the name agrees with that branch of Equals.
            return (DeviceName ?? "").GetHashCode();
        }

        public string getUpdateString(int di)
        {
            // Single quotes in the name are doubled for the SQL literal. Addresses are written in
            // dotted text, and di is written unquoted.
            return string.Format("update device set dnm='{0}',ip='{1}',mask='{2}',gateway='{3}' where di={4}",
                (DeviceName ?? "").Replace("'", "''"), MyPAddr.getIPAddress(), SubNetMask.getIPAddress(), GatePAddr.getIPAddress(), di);
        }
    }

    public static class ReadingDllStruct
    {
        public static DEVICE_CONFIGURATION readDeviceConfigration(byte[] buffer)
        {
            // PtrToStructure builds a new managed struct from the memory at the returned pointer,
            // converting the ANSI name into a string.
            return (DEVICE_CONFIGURATION)Marshal.PtrToStructure(ImportDll.ReadNetConfigration(buffer), typeof(DEVICE_CONFIGURATION));
        }
    }
}
