/*
 * Models a cabinet device whose data row also fills the SDK identification struct passed to the
 * SDK. It also declares the packed history structs the SDK hands back. fillData runs the base fill
 * first, then sets devNo from deviceIDString and copies ip and devNo into info, so info only holds
 * real values after fillData.
 */
using System.Data;
using System.Runtime.InteropServices;

namespace MidaNo.HY
{
    /// <summary>
    /// 恒远机芯柜（dt=17），经 AtmCabinManager.dll 通讯；设备号为设备ID的十六进制串
    /// </summary>
    public class HYCabin : DeviceBase
    {
        public HYCabin()
        {
            deviceType = DeviceType.HYCabinController;
        }

        public string devNo { get; private set; }

        /// <summary>
        /// SDK 中标识该柜的信息（按 ref 传给 HYSDK）
        /// </summary>
        public AC_DEV_INFO info;

        public override void fillData(DataRow row)
        {
            base.fillData(row);
            devNo = deviceIDString;
            info.IPAddr = ip;
            info.DUID = devNo;
        }
    }

    /// <summary>
    /// 历史记录头：资源类型（AC_RESID_TYPE 高字节）与该资源的事件号
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct AC_HISTORY_HEADER
    {
        public byte ResType;
        public byte ResEventID;
    }

    /// <summary>
    /// 历史记录（报警/事件回调参数），时间同 AC_SYSTEMTIME
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct AC_HISTORY_REC
    {
        public AC_HISTORY_HEADER Header;
        /// <summary>
        /// Pack = 1 plus a 7-byte inline array keep the layout byte-exact for marshalling: a 2-byte
        /// header and 7 time bytes make 9 bytes with no padding.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 7)]
        public byte[] DateTime;
    }
}
