/*
 * Carries one device event in a packed layout and offers three in-place adjustments.
 * handleEventTime supplies the server time only when the device sent none, updateEvt always
 * overwrites it, and withNoStatus sets all seven status fields to -1. All three mutate the struct,
 * so they must be called on the variable that is kept, not on a copy.
 */
using System;
using System.Runtime.InteropServices;

namespace MidaNo
{
    /// <summary>
    /// 设备事件（ImportDll.GetEvents 解出）。EventTime 为 yyyyMMddHHmmss 各位按十六进制存放。
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct DEVICE_EVENT
    {
        public byte Package;
        public int EventType;
        public short Owner;
        public short DInput;
        public short DOutput;
        public short LockA;
        public short LockB;
        public short LockC;
        public short LockD;
        public short LockS;
        public long CardNum;
        public long EventTime;

        /// <summary>
        /// 设备未带时间（0）的事件取服务器当前时间
        /// </summary>
        public void handleEventTime()
        {
            // Zero and negative values both count as missing.
            if (EventTime <= 0)
                updateEvt();
        }

        /// <summary>
        /// 延时上报的事件以上报时刻为事件时间
        /// </summary>
        public void updateEvt()
        {
            // The 14-digit local time string is parsed as base 16, so each decimal digit becomes
            // one hex nibble. Formatting the result with "X" gives the digits back. Fourteen
            // nibbles take 56 bits and fit in a long.
            EventTime = Convert.ToInt64(DateTime.Now.ToString("yyyyMMddHHmmss"), 16);
        }

        /// <summary>
        /// 不带状态的事件：输入、输出、锁状态均为 -1
        /// </summary>
        public void withNoStatus()
        {
            // Only the seven status fields change; Package, EventType, Owner and CardNum keep
            // their values.
            DInput = DOutput = LockA = LockB = LockC = LockD = LockS = -1;
        }
    }
}
