/*
 * Gives each device event a fixed numeric code and a Chinese label held in a DescriptionAttribute,
 * which callers can read back by reflection on the member's field. The online and offline codes
 * 240 and 241 sit apart from the write-result codes, which all lie between 0x8003 and 0x80a8.
 * Apart from the two fingerprint check failures at 0x80a1 and 0x80a2, results come in success and
 * failure pairs in which the failure value is the success value plus one. For example,
 * UpdateTimeGroupOK is 0x8021 and UpdateTimeGroupFaild is 0x8022. No two members share a value, so
 * turning a code back into a member name always gives one answer.
 */
using System.ComponentModel;

namespace MidaNo.Event
{
    /// <summary>
    /// The members are not declared in numeric order. The UpdateICTunnel, UpdateJLMTunnel and
    /// UpdateICPassword codes 0x8032 to 0x8037 follow the 0x804x block, and the 0x8011 to 0x8016
    /// codes come last. Enum.GetValues, however, returns the values sorted by unsigned magnitude,
    /// so None (-1, stored as 0xFFFFFFFF) comes after every other value. Each summary gives the hex
    /// value in decimal: 0x8003 is 32768 + 3 = 32771, and 0x80a1 is 32768 + 161 = 32929. Casting an
    /// integer that matches no member, such as 0x8038, still yields a GenerateEventType, but that
    /// value has no name and no Description.
    /// </summary>
    public enum GenerateEventType
    {
        #region 公共代码
        /// <summary>
        /// -1 is below every device code, so it can mark "no event" without clashing with 240, 241
        /// or any 0x80xx code. It has no Description attribute, so a label lookup on it finds
        /// nothing.
        /// </summary>
        None = -1,
        /// <summary>
        /// 240    
        /// </summary>
        [Description("设备上线")]
        OnLine = 240,
        /// <summary>
        /// 241
        /// </summary>
        [Description("设备下线")]
        Offline = 241,
        #endregion

        #region {对服务器经行写入操作-触发公共代码}
        /// <summary>
        /// 32771      
        /// </summary>
        [Description("网络配置写入成功")]
        UpdateDeviceSettingsOK = 0x8003,
        /// <summary>
        /// 32772      
        /// </summary>
        [Description("网络配置写入失败")]
        UpdateDeviceSettingsFaild = 0x8004,

        /// <summary>
        /// 32801   
        /// </summary>
        [Description("时段数据写入成功")]
        UpdateTimeGroupOK = 0x8021,
        /// <summary>
        /// 32802    
        /// </summary>
        [Description("时段数据写入失败")]
        UpdateTimeGroupFaild = 0x8022,
        /// <summary>
        /// 32803
        /// </summary>
        [Description("权限数据写入成功")]
        AccessPriOK = 0x8023,
        /// <summary>
        /// 32804
        /// </summary>
        [Description("权限数据写入失败")]
        AccessPriFaild = 0x8024,
        /// <summary>
        /// 32805
        /// </summary>
        [Description("组合权限数据写入成功")]
        UpdatePriGroupOK = 0x8025,
        /// <summary>
        /// 32806
        /// </summary>
        [Description("组合权限数据写入失败")]
        UpdatePriGroupFaild = 0x8026,

        /// <summary>
        /// 32807
        /// </summary>
        [Description("读卡器通道写入成功")]
        UpdateCardTunnelOK = 0x8027,
        /// <summary>
        /// 32808
        /// </summary>
        [Description("读卡器通道写入失败")]
        UpdateCardTunnelFaild = 0x8028,
        /// <summary>
        /// 32809
        /// </summary>
        [Description("指纹机通道写入成功")]
        UpdateFingerTunnelOK = 0x8029,
        /// <summary>
        /// 32810
        /// </summary>
        [Description("指纹机通道写入失败")]
        UpdateFingerTunnelFaild = 0x802a,

        /// <summary>
        /// 32811
        /// </summary>
        [Description("读卡器密码写入成功")]
        UpdateCardPassworkdOK = 0x802b,
        /// <summary>
        /// 32812
        /// </summary>
        [Description("读卡器密码写入失败")]
        UpdateCardPassworkdFaild = 0x802c,
        /// <summary>
        /// 32813
        /// </summary>
        [Description("指纹机密码写入成功")]
        UpdateFingerPassworkdOK = 0x802d,
        /// <summary>
        /// 32814
        /// </summary>
        [Description("指纹机密码写入失败")]
        UpdateFingerPassworkdFaild = 0x802e,

        /// <summary>
        /// 32816      
        /// </summary>
        [Description("请求中心验证开门")]
        SendCenterConfirmOK = 0x8030,
        /// <summary>
        /// 32817      
        /// </summary>
        [Description("中心验证请求生成失败")]
        SendCenterConfirmFaild = 0x8031,


        /// <summary>
        /// 32929
        /// </summary>
        [Description("指纹数据校验失败")]
        CheckFingerDataError = 0x80a1,
        /// <summary>
        /// 32930
        /// </summary>
        [Description("指纹数据校验超时")]
        CheckFingerDataTimeOut = 0x80a2,
        /// <summary>
        /// 32931
        /// </summary>
        [Description("下载指纹数据成功")]
        DownloadFingerOK = 0x80a3,
        /// <summary>
        /// 32932
        /// </summary>
        [Description("下载指纹数据失败")]
        DownloadFingerFaild = 0x80a4,

        /// <summary>
        /// 32933
        /// </summary>
        [Description("删除指纹数据成功")]
        DeleteFingerDataOK = 0x80a5,
        /// <summary>
        /// 32934
        /// </summary>
        [Description("删除指纹数据失败")]
        DeleteFingerDataFaild = 0x80a6,
        /// <summary>
        /// 32935
        /// </summary>
        [Description("清空指纹库成功")]
        ClearFingerDataOK = 0x80a7,
        /// <summary>
        /// 32936
        /// </summary>
        [Description("清空指纹库失败")]
        ClearFingerDataFaild = 0x80a8,

        /// <summary>
        /// 32832
        /// </summary>
        [Description("N+1卡权限写入成功")]
        NCardSendSuccess = 0x8040,
        /// <summary>
        /// 32833
        /// </summary>
        [Description("N+1卡权限写入失败")]
        NCardSendFaild = 0x8041,
        /// <summary>
        /// 32834
        /// </summary>
        [Description("卷帘门时段写入成功")]
        JLMTimeGroupSendSuccess = 0x8042,
        /// <summary>
        /// 32835
        /// </summary>
        [Description("卷帘门时段写入失败")]
        JLMTimeGroupSendFaild = 0x8043,
        /// <summary>
        /// 32836
        /// </summary>
        [Description("三合一权限写入成功")]
        ComboSendSuccess = 0x8044,
        /// <summary>
        /// 32837
        /// </summary>
        [Description("三合一权限写入失败")]
        ComboSendFaild = 0x8045,

        /// <summary>
        /// 32838
        /// </summary>
        [Description("组合通道设置写入成功")]
        AccessGroupSuccess = 0x8046,
        /// <summary>
        /// 32839
        /// </summary>
        [Description("组合通道设置写入失败")]
        AccessGroupFaild = 0x8047,
        /// <summary>
        /// 32840
        /// </summary>
        [Description("任意多卡组合权限写入成功")]
        NGroupSuccess = 0x8048,
        /// <summary>
        /// 32841
        /// </summary>
        [Description("任意多卡组合权限写入失败")]
        NGroupFaild = 0x8049,
        /// <summary>
        /// 32842
        /// ip对讲设置成功
        /// </summary>
        [Description("IP对讲设置成功")]
        IPCameraSuccess = 0x804A,
        /// <summary>
        /// 32843
        /// ip对讲设置失败
        /// </summary>
        [Description("IP对讲设置失败")]
        IPCameraFaild = 0x804B,
        /// <summary>
        /// 32844
        /// </summary>
        [Description("验证通过组合权限特殊操作设置成功")]
        ComboSepcialSuccess = 0x804C,
        /// <summary>
        /// 32845
        /// </summary>
        [Description("验证通过组合权限特殊操作设置失败")]
        ComboSepcialFaild = 0x804D,
        /// <summary>
        /// 32846
        /// </summary>
        [Description("验证通过个人权限特殊操作设置成功")]
        SingleSepcialSuccess = 0x804E,
        /// <summary>
        /// 32847
        /// </summary>
        [Description("验证通过个人权限特殊操作设置失败")]
        SingleSepcialFaild = 0x804F,

        /// <summary>
        /// 32818
        /// </summary>
        [Description("IC卡通道写入成功")]
        UpdateICTunnelOK = 0x8032,
        /// <summary>
        /// 32819
        /// </summary>
        [Description("IC卡通道写入失败")]
        UpdateICTunnelFaild = 0x8033,
        /// <summary>
        /// 32820
        /// </summary>
        [Description("卷帘门通道写入成功")]
        UpdateJLMTunnelOK = 0x8034,
        /// <summary>
        /// 32821
        /// </summary>
        [Description("卷帘门通道写入失败")]
        UpdateJLMTunnelFaild = 0x8035,

        /// <summary>
        /// 32822
        /// </summary>
        [Description("IC卡密码写入成功")]
        UpdateICPasswordOK = 0x8036,
        /// <summary>
        /// 32823
        /// </summary>
        [Description("IC卡密码写入失败")]
        UpdateICPasswordFaild = 0x8037,
        /// <summary>
        /// 32848
        /// </summary>
        [Description("禁用时段设置成功")]
        AccessValidSendSucess = 0x8050,
        /// <summary>
        /// 32849
        /// </summary>
        [Description("禁用时段设置失败")]
        AccessValidSendFaild = 0x8051,

        /// <summary>
        /// 32785
        /// </summary>
        [Description("远程语音下载成功")]
        DownLoadVoiceDataOK = 0x8011,
        /// <summary>
        /// 32786
        /// </summary>
        [Description("远程语音下载失败")]
        DownLoadVoiceDataFaild = 0x8012,
        /// <summary>
        /// 32787
        /// </summary>
        [Description("固件升级成功")]
        UpgradeFirmwareOK = 0x8013,
        /// <summary>
        /// 32788
        /// </summary>
        [Description("固件升级失败")]
        UpgradeFirmwareFaild = 0x8014,
        /// <summary>
        /// 32789
        /// </summary>
        [Description("LED屏数据下载成功")]
        LedSettingOK = 0x8015,
        /// <summary>
        /// 32790
        /// </summary>
        [Description("LED屏数据下载失败")]
        LedSettingFaild = 0x8016,
        #endregion
    }
}
