/*
 * Lays out, in a form ready for marshaling, the data passed to native code: device identity, a
 * 64-byte status block, a seven-byte clock, parameter, resource and remote-control codes, and a
 * callback signature. Changing a field's order, type or size shifts every later offset in the
 * marshaled block.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace MidaNo.HY
{
    #region 常量定义
    
    /// <summary>
    /// Pack = 1 makes this a 48-byte block, with 16 bytes for IPAddr followed by 32 for DUID. Each
    /// string is cut to fit its buffer, including the terminating null, so at most 15 and 31
    /// characters survive.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct AC_DEV_INFO
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
        public string IPAddr;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        public string DUID;
    }

    /// <summary>
    /// Thirty-five one-byte flags plus the 29-byte Reserver add up to 64 bytes. To add a flag
    /// without changing that total, shrink Reserver by one.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct AC_DEV_STATUS
    {
        public byte EleLock;
        public byte EleLockCheck;
        public byte AutoLock;
        public byte EleLockControl;
        public byte HandLockState;
        public byte AutoLockState;
        public byte InsideLight;
        public byte InsideLightCheck;
        public byte InsideLightControl;
        public byte EleFan;
        public byte EleFanCheck;
        public byte EleFanControl;
        public byte ADLight;
        public byte ADLightCheck;
        public byte ADLightControl;
        public byte INButton;
        public byte OUTButton;
        public byte ALARMButton;
        public byte UrgentOpenButton;
        public byte InfraredOne;
        public byte InfraredTwo;
        public byte InfraredThr;
        public byte DefendRemove;
        public byte SensorOne;
        public byte SensorTwo;
        public byte VideoSigle;
        public byte ELESigle;
        public byte BATTSigle;
        public byte DEVWorkMode;
        public byte RenFlag;         //人来提醒
        public byte TemperatureCheck;    //温度探测计
        public byte LuxCheck;            //LUX照明探测
        public byte InfraredSensorCheck;
        public byte RenErrFlag;          //人来模块故障
        public byte RenStatFlag;         //人来模块，1:监视中；系统自检模式去掉
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 29)]
        public byte[] Reserver;
    }

    /// <summary>
    /// From 0 to 23 and from 26 to 29, each GET code is even and its SET partner is the next odd
    /// value. Codes 24 and 25 are GET codes with no partner. HISTORY_REC starts a new range at
    /// 1000, so the next three members take 1001 to 1003; inserting a member among them renumbers
    /// STOP_AUDIO.
    /// </summary>
    public enum AC_PARAM_TYPE
    {
        GET_SYSTIME = 0,
        SET_SYSTIME = 1,
        GET_NET_CONFIG = 2,
        SET_NET_CONFIG = 3,
        GET_WORK_MODE = 4,
        SET_WORK_MODE = 5,
        GET_AD_TIMETABLE = 6,
        SET_AD_TIMETABLE = 7,
        GET_FAN_TIMETABLE = 8,
        SET_FAN_TIMETABLE = 9,
        GET_LIGHT_TIMETABLE = 10,
        SET_LIGHT_TIMETABLE = 11,
        GET_UPLOAD_STATUS = 12,
        SET_UPLOAD_STATUS = 13,
        GET_AUDIO_PARAM = 14,
        SET_AUDIO_PARAM = 15,
        GET_OTHER_OPTION = 16,
        SET_OTHER_OPTION = 17,
        GET_BUSINESS_MODE = 18,
        SET_BUSINESS_MODE = 19,
        GET_LOCK_TIME = 20,
        SET_LOCK_TIME = 21,
        GET_INFRARED_MODE = 22,
        SET_INFRARED_MODE = 23,
        GET_ALL_AUDIO_FILE_DESCRIPTION = 24,
        GET_DEV_STATUS = 25,
        GET_LIGHT_TIME = 26,
        SET_LIGHT_TIME = 27,
        GET_FAN_TIME = 28,
        SET_FAN_TIME = 29,

        HISTORY_REC = 1000,
        EXCUTE_ACTION,
        PLAY_AUDIO,
        STOP_AUDIO
    }

    /// 资源代码	
    public enum AC_RESID_TYPE
    {
        /// <summary>
        /// Each code keeps 0x000001 in its low three bytes and differs only in the top byte, for
        /// example 0x1A for RES_LOCK.
        /// </summary>
        RES_SYSTEM = 0x01000001,
        RES_DOOR = 0x08000001,
        RES_LOCK = 0x1A000001,
        RES_INSIDE_LIGHT = 0x30000001,
        RES_FAN = 0x31000001,
        RES_AD_LIGHT = 0x32000001
    }

    

    /// <summary>
    /// Year is a byte, so it holds only 0 to 255 and cannot store a four-digit year.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct AC_SYSTEMTIME
    {
        public byte Year;
        public byte Month;
        public byte Day;
        public byte Hour;
        public byte Minute;
        public byte Second;
        public byte Week;
    }

    public delegate void FCMMessCallback(string DUID, int Type, IntPtr Param, int Size, Int32 lUser);

    public enum MESS_TYPE
    {
        ONLINE_STATUS = 1,
        DEV_STATUS = 2,
        DEV_ALARM = 3,
        DEV_EVENT = 4
    };

    /// <summary>
    /// These share the values 1 to 3 with REMOTE_CTRL_SUB_TYPE, and Door to AD below match
    /// REMOTE_CTRL_TYPE's 1 to 4, so an integer cast converts between them.
    /// </summary>
    public enum Operation
    {
        Open = 1,
        Close = 2,
        Auto = 3
    }

    public enum OperationType
    {
        Door = 1,
        LED = 2,
        Fan = 3,
        AD = 4,
        Voice = 5
    }

    public enum REMOTE_CTRL_SUB_TYPE
    {
        OPEN = 1,
        CLOSE = 2,
        RESUME = 3
    }

    public enum REMOTE_CTRL_TYPE
    {
        DOOR_CTRL = 1,
        INSIDE_LIGHT_CTRL = 2,
        FAN_CTRL = 3,
        AD_LIGHT_CTRL = 4
    }
    #endregion
}
