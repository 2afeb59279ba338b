/*
 * Defines the numeric codes used by the controller requests: device kinds, request and tunnel
 * kinds, door and event classifications, packet header bytes and controller operation codes, plus
 * an overlay of an IPv4 address. Many members carry a DescriptionAttribute, whose text can be read
 * back through reflection as a display label. ClientRequestType is built from AccessRequestType,
 * so four of its members have the same numbers, while RemoteReadingCard is ReadingBack shifted
 * left by one, 1 << 1 = 2. Members without an explicit value take the previous value plus one, so
 * inserting a member shifts every later code.
 */
using System.ComponentModel;
using System.Runtime.InteropServices;



namespace MidaNo
{
    /// <summary>
    /// 设备类型
    /// </summary>
    public enum DeviceType
    {
        /// <summary>
        /// The three cabin controller kinds start at 16 and do not follow on from the first three
        /// values, so an integer cast to DeviceType must use these exact numbers.
        /// </summary>
        CabinDevice = 0,
        AccessDevice = 1,
        NewAccess = 2,
        XinChenCabinController = 16,
        HYCabinController = 17,
        YKCabinController = 18,
    }

    /// <summary>
    /// 接口与设备之间的请求类型 
    /// </summary>
    public enum ClientRequestType
    {
        /// <summary>
        /// 读取操作
        /// </summary>
        ReadingBack = (int)AccessRequestType.ReadingBack,
        /// <summary>
        /// 远程读卡
        /// </summary>
        RemoteReadingCard = ((int)(AccessRequestType.ReadingBack)) << 1,
        /// <summary>
        /// 写入操作
        /// </summary>
        DownLoadTimeGroup = (int)AccessRequestType.DownLoadTimeGroup,

        /// <summary>
        /// 添加时段之类的操作
        /// </summary>
        DownloadAccessData = (int)AccessRequestType.DownLoadData,

        /// <summary>
        /// 复制操作
        /// </summary>
        CopyData = (int)AccessRequestType.CopyData

    }


    /// <summary>
    /// 客户端事件请求标识
    /// </summary>
    public enum TunnelType
    {
        /// <summary>
        /// None is 0 and carries no description; the four described tunnels are numbered 1 to 4.
        /// </summary>
        None = 0,
        [System.ComponentModel.DescriptionAttribute("ID卡通道")]
        IDTunnel = 1,
        [System.ComponentModel.DescriptionAttribute("指纹机通道")]
        FingerTunnel = 2,
        [System.ComponentModel.DescriptionAttribute("IC卡通道")]
        ICTunnel = 3,
        [System.ComponentModel.DescriptionAttribute("卷帘门通道")]
        JLM = 4,
    }

    /// <summary>
    /// 远程事件请求的类型
    /// </summary>
    public enum AccessTunnelRequestType
    {
        /// <summary>
        /// 默认无操作
        /// </summary>
        None,
        /// <summary>
        /// 远程读卡
        /// </summary>
        RemoteRecordCard,
        /// <summary>
        /// 中心机授权验证
        /// </summary>
        CenterVerify
    }


    /// <summary>
    /// 门控类型
    /// </summary>
    public enum DoorType
    {
        /// <summary>
        /// Only Disable (0) and CashLocker (1) are explicit; the rest count on by one: Ain 2, Aout
        /// 3, Bin 4, Bout 5, Cin 6, Cout 7, Din 8, Dout 9, SmartLocker 10, JLMLockerA 11 through
        /// JLMLockerD 14, SmartIC 15.
        /// </summary>
        [System.ComponentModel.DescriptionAttribute("禁用")]
        Disable = 0,

        [System.ComponentModel.DescriptionAttribute("加钞间门1")]
        CashLocker = 1,

        [System.ComponentModel.DescriptionAttribute("A(外)门进方向")]
        Ain,

        [System.ComponentModel.DescriptionAttribute("A(外)门出方向")]
        Aout,

        [System.ComponentModel.DescriptionAttribute("B(内)门进方向")]
        Bin,

        [System.ComponentModel.DescriptionAttribute("B(内)门出方向")]
        Bout,

        [System.ComponentModel.DescriptionAttribute("C门进方向")]
        Cin,

        [System.ComponentModel.DescriptionAttribute("C门出方向")]
        Cout,

        [System.ComponentModel.DescriptionAttribute("D门进方向")]
        Din,

        [System.ComponentModel.DescriptionAttribute("D门出方向")]
        Dout,

        [System.ComponentModel.DescriptionAttribute("加钞间门3")]
        SmartLocker,

        [System.ComponentModel.DescriptionAttribute("A卷帘门")]
        JLMLockerA,

        [System.ComponentModel.DescriptionAttribute("B卷帘门")]
        JLMLockerB,

        [System.ComponentModel.DescriptionAttribute("C卷帘门")]
        JLMLockerC,

        [System.ComponentModel.DescriptionAttribute("D卷帘门")]
        JLMLockerD,

        [System.ComponentModel.DescriptionAttribute("加钞间门2")]
        SmartIC


    }

    /// <summary>
    /// 事件类型
    /// </summary>
    public enum EventPackageType
    {
        /// <summary>
        /// Every value here is explicit, 0 through 4, so reordering the lines does not change the
        /// codes.
        /// </summary>
        ReportEvent = 0,
        Command = 1,
        CurrentParms = 2,
        CurrentStatus = 3,
        FingerEvent = 4,
    }


    /// <summary>
    /// 远程控制命令的类型
    /// </summary>
    public enum RemoteControlType
    {
        /// <summary>
        /// 0：设置参数R
        /// </summary>
        SetParms = 0x00,
        /// <summary>
        /// 设置输出位置
        /// </summary>
        OutputCommand = 0x01,
        /// <summary>
        /// 远程控制
        /// </summary>
        RemoteControl = 0x02,
        /// <summary>
        /// 控制输出
        /// </summary>
        AccessOutputCmd = 0x08

    }

    /// <summary>
    /// 指纹客户端 访问指纹机的类型
    /// </summary>
    public enum FingerControlType
    {
        /// <summary>
        /// No member has an explicit value, so GetTotal is 0 and each following member is one
        /// higher, ending with DownloadFinger at 5.
        /// </summary>
        [System.ComponentModel.DescriptionAttribute("指纹查询总数")]
        GetTotal,
        [System.ComponentModel.DescriptionAttribute("开始采集指纹")]
        StartRecordFinger,
        [System.ComponentModel.DescriptionAttribute("清空指纹模板")]
        ClearFingerData,
        [System.ComponentModel.DescriptionAttribute("查检指纹数据是否存在")]
        FingerDataIsExist,
        [System.ComponentModel.DescriptionAttribute("删除指纹")]
        DeleteFingerData,
        [System.ComponentModel.DescriptionAttribute("下载指纹")]
        DownloadFinger,
    }

    /// <summary>
    /// 包头
    /// </summary>
    public enum PackageType:int
    { 
        /// <summary>
        /// Declared with int as the underlying type, so each member casts directly to the int
        /// header value; several later members reuse earlier values rather than adding new ones.
        /// </summary>
        DEVICE_NOP = 0X01,
        DEVICE_REGISTER = 0XFC,
        DEVICE_REGISTER_CODE = 0X11,
        DEVICE_LINK = 0XFA,
        FINGER_LINK = 0XF9,
        /// <summary>
        /// 发送时段命令
        /// </summary>
        DEVICE_CARDS=0xF8,
        /// <summary>
        /// 发送6个时段命令
        /// </summary>
        DEVICE_MULTI=0xF6,
        /// <summary>
        /// 发送时段命令
        /// </summary>
        DEVICE_WORKTIME = 0XF4,
        /// <summary>
        /// 密码更新命令
        /// </summary>
        DEVICE_PASSWORD = 0XF2,
        FINGER_PASSWORD = 0XE6,

        DEVICE_EVENTS = 0XF0,
        /// <summary>
        /// 读头参数数据包
        /// </summary>
        DEVICE_READER = 0XEE,
        /// <summary>
        /// 指纹机数据包
        /// </summary>
        DEVICE_FINGER = 0XEC,

        FINGER_DOWNLOAD = 0XEA,
        FINGER_UPLOAD = 0XE8,

        /// <summary>
        /// The four cabin codes reuse 0xF2, 0xF4, 0xF6 and 0xF8, the values of DEVICE_PASSWORD,
        /// DEVICE_WORKTIME, DEVICE_MULTI and DEVICE_CARDS. A switch over PackageType can hold only
        /// one case label per value, and ToString or Enum.GetName on such a value may return any of
        /// the names that share it.
        /// </summary>
        CabinDEVICE_SOUNDDATA = 0XF2,
        CabinDEVICE_NewSOUNDDATA = 0XF4,
        CabinDEVICE_Firmware = 0XF6,
        CabinDEVICE_LED = 0XF8,

        FourGAccessSettingTunnel = 0xD0,
        FourGAccessSettingPassword = 0xD2,
        FourGAccessNCards = 0xD4,
        FourGAccessJLMTimeGroup = 0xD6,
        /// <summary>
        /// FourGAccessValid is 0x15, outside the 0xD0 to 0xD6 run of the other four entries above
        /// it.
        /// </summary>
        FourGAccessValid = 0x15,

        // The device dispatchers (FenroRia *DeviceOperation) name the same packets by these names.
        DF_CARD = DEVICE_REGISTER,
        CABINET_USER = DEVICE_REGISTER,
        /// <summary>
        /// HUAFAN_4G_REGISTER is the only member in this block with its own number, 0xD8; every
        /// other member here is another name for a value declared above.
        /// </summary>
        HUAFAN_4G_REGISTER = 0xD8,
        DF_CARD_CLOCK = DEVICE_LINK,
        DF_EVENTLOG = DEVICE_EVENTS,
        CABINET_EVENT = DEVICE_EVENTS,
        DF_FINGERPRINTLINK = FINGER_LINK,
        DF_TIMEPRIVILEGE = DEVICE_CARDS,
        DF_TIMEPRIVILEGEGROUP = DEVICE_WORKTIME,
        DF_TIMEPRIVILEGEGROUPLINK = DEVICE_MULTI,
        DF_CARD_INTERLOCK = DEVICE_READER,
        DF_FINGERPRINT_INTERLOCK = DEVICE_FINGER,
        DF_UNKNOW_CARD = DEVICE_PASSWORD,
        DF_UNKNOW_FINGERPRINT = FINGER_PASSWORD,
        DF_SEND_FINGERPRINT = FINGER_DOWNLOAD,
        DF_GET_FINGERPRINT = FINGER_UPLOAD,
        /// <summary>
        /// Traced through the aliases, CABINET_UPGRADE_REQUEST equals CabinDEVICE_Firmware, which
        /// is 0xF6, the same as DEVICE_MULTI and DF_TIMEPRIVILEGEGROUPLINK, so all four names
        /// compare equal.
        /// </summary>
        CABINET_UPGRADE_REQUEST = CabinDEVICE_Firmware,
        CABINET_CONTROL_REQUEST = CabinDEVICE_LED,
        QINGSHI_TUNNEL = FourGAccessSettingTunnel,
        QINGSHI_SETTING_PASSWORD = FourGAccessSettingPassword,
        QINGSHI_SETTING_SPECIALID = FourGAccessNCards,
        CABINET_CONTROL_ECHOPORT = FourGAccessJLMTimeGroup,
        CABINET_CARD_INVALID_REASON = FourGAccessValid,
    }


    /// <summary>
    /// 控制器（通信模块）的操作类型(该结构类型被C++动态库使用):
    /// </summary>
    public enum OperationType
    {

        /// <summary>
        /// 校时命令
        /// </summary>
        SynTime = 0xAA,

        /// <summary>
        /// 写配置参数命令
        /// </summary>
        SETPARAM_COMMAND = 144, //(0X90)

        /// <summary>
        /// 查询配置参数命令
        /// </summary>
        QUERYPARAM_COMMAND = 160,   //(0XA0)

        /// <summary>
        /// 远程开锁命令
        /// </summary>
        REMOTE_COMMAND =192,        //(0XC0)

        /// <summary>
        /// 查询状态命令
        /// </summary>
        QUERY_COMMAND = 193,    //(0XC1)

        /// <summary>
        /// 硬件功能键命令
        /// </summary>
        READER_COMMAND=194,     //(0XC2)


        /// <summary>
        /// 刻录语音
        /// </summary>
        BURNING_VOICE = 0X81,

        /// <summary>
        /// 加钞机刻录新版本语音
        /// </summary>
        Burning_Voice_New=0X82,
        /// <summary>
        /// 远程升级固件程序
        /// </summary>
        UpgradeFirmware = 0x83,

        /// <summary>
        ///设置LED
        /// </summary>
        LedSetting=0x84,

    }


    /// <summary>
    /// 门禁操作类型
    /// </summary>
    public enum AccessRequestType
    {
        /// <summary>
        /// The values are 0, 1, 3, 4 and 5; no member has 2, which is the value
        /// ClientRequestType.RemoteReadingCard uses.
        /// </summary>
        None = 0,
        /// <summary>
        /// 读取操作
        /// </summary>
        ReadingBack = 0x01,
        /// <summary>
        /// 写入操作
        /// </summary>
        DownLoadTimeGroup = 0x03,

        /// <summary>
        /// 添加时段之类的操作
        /// </summary>
        DownLoadData = 0x04,

        /// <summary>
        /// 复制操作
        /// </summary>
        CopyData = 0x05


    }







    #region 网络相关的结构体



    /// <summary>
    /// Explicit layout puts all three fields at offset 0, so they share the same four bytes as a
    /// union. Writing S_addr and reading S_un_b gives its bytes in memory order. On a little-endian
    /// machine, S_addr 0x0100007F reads as s_b1 = 127, s_b2 = 0, s_b3 = 0, s_b4 = 1.
    /// </summary>
    [StructLayout(LayoutKind.Explicit)]
    public struct Anonymous1
    {
        [FieldOffset(0)]
        public Anonymous2 S_un_b;

        [FieldOffset(0)]
        public Anonymous3 S_un_w;

        [FieldOffset(0)]
        public uint S_addr;
    }

    /// <summary>
    /// C# structs default to sequential layout, so s_b1 to s_b4 sit at offsets 0 to 3 inside the
    /// union.
    /// </summary>
    public struct Anonymous2
    {
        public byte s_b1;

        public byte s_b2;

        public byte s_b3;

        public byte s_b4;
    }

    /// <summary>
    /// With sequential layout, s_w1 covers bytes 0 and 1 of the address and s_w2 covers bytes 2 and
    /// 3.
    /// </summary>
    public struct Anonymous3
    {
        public ushort s_w1;

        public ushort s_w2;
    }
    #endregion

}

namespace ZenteRia.Model.Event
{

    /// <summary>
    /// 控制器事件过滤器,防统一个端口只能过滤一个相同的事件 其余的事件全部屏蔽
    /// </summary>
    public enum CameraTunnel
    {
        /// <summary>
        /// Disable is -1, below the cabin tunnel at 0. Doors A to D are numbered 1 to 4, and codes
        /// 5 to 7 carry the same labels as DoorType CashLocker, SmartLocker and SmartIC.
        /// </summary>
        [System.ComponentModel.DescriptionAttribute("禁用")]
        Disable = -1,
        [System.ComponentModel.DescriptionAttribute("防护舱")]
        CabinTunnel = 0x00000000,
        [System.ComponentModel.DescriptionAttribute("防尾随A门")]
        DoorA = 0x00000001,
        [System.ComponentModel.DescriptionAttribute("防尾随B门")]
        DoorB = 0x00000002,
        [System.ComponentModel.DescriptionAttribute("防尾随C门")]
        DoorC = 0x00000003,
        [System.ComponentModel.DescriptionAttribute("防尾随D门")]
        DoorD = 0x00000004,
        [System.ComponentModel.DescriptionAttribute("加钞间门1")]
        CashTunnel = 0x00000005,
         [System.ComponentModel.DescriptionAttribute("加钞间门3")]
        SmartTunnel = 0x00000006,
        [System.ComponentModel.DescriptionAttribute("加钞间门2")]
        SmartICTunnel = 0x00000007,
    }

    /// <summary>
    /// A smaller number marks a more urgent level: emergency is 0, important 1 and general 2.
    /// Members are declared in the reverse of numeric order, and All is -1.
    /// </summary>
    public enum EventLevel
    {
        [System.ComponentModel.DescriptionAttribute("一般事件")]
        GeneralEvent = 2,
        [System.ComponentModel.DescriptionAttribute("重要事件")]
        ImportantEvent = 1,
        [System.ComponentModel.DescriptionAttribute("紧急事件")]
        EmergencyEvent = 0,
        [System.ComponentModel.DescriptionAttribute("所有事件")]
        All = -1,
    }

}
