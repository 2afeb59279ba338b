using System.ComponentModel;
namespace ZenteRia.Model.Event
{
    /// <summary>
    /// 本系统内 自动生成的系统类事件
    /// </summary>
    public enum GenerateEventType
    {
        /// <summary>
        /// This is the only negative member and sits outside the 0x80xx range the real codes use,
        /// so it can mark "no event" without clashing with a device code.
        /// </summary>
        None = -1, // 没有事件
        /// <summary>
        /// 设备上线
        /// </summary>
        [Description("设备上线")]
        OnLine = 240,
        /// <summary>
        /// 设备下线
        /// </summary>
        [Description("设备下线")]
        Offline = 241,
        /// <summary>
        /// 设备网络配置下发成功
        /// </summary>
        [Description("网络配置写入成功")]
        UpdateDeviceSettingsOK = 32771,
        /// <summary>
        /// 网络配置失败
        /// </summary>
        [Description("网络配置写入失败")]
        UpdateDeviceSettingsFaild = 32772,
        /// <summary>
        /// 时段数据下发成功
        /// </summary>
        [Description("时段数据写入成功")]
        UpdateTimeGroupOK = 32801,
        /// <summary>
        /// 时段数据下发失败
        /// </summary>
        [Description("时段数据写入失败")]
        UpdateTimeGroupFaild = 32802,
        /// <summary>
        /// 权限数据下发成成功
        /// </summary>
        [Description("权限数据写入成功")]
        AccessPriOK = 32803,
        /// <summary>
        /// 权限数据下发失败
        /// </summary>
        [Description("权限数据写入失败")]
        AccessPriFaild = 32804,
        /// <summary>
        /// 组合权限数据下发成成功
        /// </summary>
        [Description("组合权限数据写入成功")]
        UpdatePriGroupOK = 32805,
        /// <summary>
        /// 组合权限数据下发失败
        /// </summary>
        [Description("组合权限数据写入失败")]
        UpdatePriGroupFaild = 32806,
        /// <summary>
        /// 读卡器通道下发成功
        /// </summary>
        [Description("读卡器通道写入成功")]
        UpdateCardTunnelOK = 32807,
        /// <summary>
        /// 读卡器通道下发失败
        /// </summary>
        [Description("读卡器通道写入失败")]
        UpdateCardTunnelFaild = 32808,
        /// <summary>
        /// 指纹机通道下发成功
        /// </summary>
        [Description("指纹机通道写入成功")]
        UpdateFingerTunnelOK = 32809,
        /// <summary>
        /// 指纹机通道下发失败
        /// </summary>
        [Description("指纹机通道写入失败")]
        UpdateFingerTunnelFaild = 32810,
        /// <summary>
        /// 读卡器密码下发成功
        /// </summary>
        [Description("读卡器密码写入成功")]
        UpdateCardPassworkdOK = 32811,
        /// <summary>
        /// 读卡器密码下发失败
        /// </summary>
        [Description("读卡器密码写入失败")]
        UpdateCardPassworkdFaild = 32812,
        /// <summary>
        /// 指纹机密码下发成功
        /// </summary>
        [Description("指纹机密码写入成功")]
        UpdateFingerPassworkdOK = 32813,
        /// <summary>
        /// 指纹机密码下发失败
        /// </summary>
        [Description("指纹机密码写入失败")]
        UpdateFingerPassworkdFaild = 32814,
        /// <summary>
        /// 中心确认下发成功
        /// </summary>
        [Description("请求中心验证开门")]
        SendCenterConfirmOK = 32816,
        /// <summary>
        /// 中心确认下发失败
        /// </summary>
        [Description("中心验证请求生成失败")]
        SendCenterConfirmFaild = 32817,
        /// <summary>
        /// 指纹数据校验错误
        /// </summary>
        [Description("指纹数据校验失败")]
        CheckFingerDataError = 32929,
        /// <summary>
        /// 指纹数据校验超时
        /// </summary>
        [Description("指纹数据校验超时")]
        CheckFingerDataTimeOut = 32930,
        /// <summary>
        /// 下载指纹数据成功
        /// </summary>
        [Description("下载指纹数据成功")]
        DownloadFingerOK = 32931,
        /// <summary>
        /// 下载指纹数据失败
        /// </summary>
        [Description("下载指纹数据失败")]
        DownloadFingerFaild = 32932,
        /// <summary>
        /// 删除指纹数据正常  
        /// </summary>
        [Description("删除指纹数据成功")]
        DeleteFingerDataOK = 32933,
        /// <summary>
        /// 删除指纹数据失败   
        /// </summary>
        [Description("删除指纹数据失败")]
        DeleteFingerDataFaild = 32934,
        /// <summary>
        /// 清空指纹数据正常  
        /// </summary>
        [Description("清空指纹库成功")]
        ClearFingerDataOK = 32935,
        /// <summary>
        /// 清空指纹数据失败   
        /// </summary>
        [Description("清空指纹库失败")]
        ClearFingerDataFaild = 32936,
        /// <summary>
        /// N+1卡权限下发成功
        /// </summary>
        [Description("N+1卡权限写入成功")]
        NCardSendSuccess = 32832,
        /// <summary>
        /// N+1卡权限下发失败
        /// </summary>
        [Description("N+1卡权限写入失败")]
        NCardSendFaild = 32833,
        /// <summary>
        /// 卷帘门时段下发成功
        /// </summary>
        [Description("卷帘门时段写入成功")]
        JLMTimeGroupSendSuccess = 32834,
        /// <summary>
        /// 卷帘门时段下发失败
        /// </summary>
        [Description("卷帘门时段写入失败")]
        JLMTimeGroupSendFaild = 32835,
        /// <summary>
        /// 三合一权限下发成功
        /// </summary>
        [Description("三合一权限写入成功")]
        ComboSendSuccess = 32836,
        /// <summary>
        /// 三合一权限下发失败
        /// </summary>
        [Description("三合一权限写入失败")]
        ComboSendFaild = 32837,
        /// <summary>
        /// 组合通道设置成功
        /// </summary>
        [Description("组合通道设置写入成功")]
        AccessGroupSuccess = 32838,
        /// <summary>
        /// 组合通道设置失败
        /// </summary>
        [Description("组合通道设置写入失败")]
        AccessGroupFaild = 32839,
        /// <summary>
        /// 任意多卡权限设置成功
        /// </summary>
        [Description("任意多卡组合权限写入成功")]
        NGroupSuccess = 32840,
        /// <summary>
        /// 任意多卡权限设置失败
        /// </summary>
        [Description("任意多卡组合权限写入失败")]
        NGroupFaild = 32841,
        /// <summary>
        /// IP对讲设置成功
        /// </summary>
        [Description("IP对讲设置成功")]
        IPCameraSuccess = 32842,
        /// <summary>
        /// IP对讲设置失败
        /// </summary>
        [Description("IP对讲设置失败")]
        IPCameraFaild = 32843,
        /// <summary>
        /// 验证通过组合权限特殊功能操作设置成功
        /// </summary>
        [Description("验证通过组合权限特殊操作设置成功")]
        ComboSepcialSuccess = 32844,
        /// <summary>
        /// 验证通过组合权限特殊功能操作设置失败
        /// </summary>
        [Description("验证通过组合权限特殊操作设置失败")]
        ComboSepcialFaild = 32845,
        /// <summary>
        /// 验证通过个人权限特殊功能操作设置成功
        /// </summary>
        [Description("验证通过个人权限特殊操作设置成功")]
        SingleSepcialSuccess = 32846,
        /// <summary>
        /// 验证通过个人权限特殊功能操作设置失败
        /// </summary>
        [Description("验证通过个人权限特殊操作设置失败")]
        SingleSepcialFaild = 32847,
        /// <summary>
        /// IC卡通道下发成功
        /// </summary>
        [Description("IC卡通道写入成功")]
        UpdateICTunnelOK = 32818,
        /// <summary>
        /// IC卡通道下发失败
        /// </summary>
        [Description("IC卡通道写入失败")]
        UpdateICTunnelFaild = 32819,
        /// <summary>
        /// 卷帘门通道下发成功
        /// </summary>
        [Description("卷帘门通道写入成功")]
        UpdateJLMTunnelOK = 32820,
        /// <summary>
        /// 卷帘门通道下发失败
        /// </summary>
        [Description("卷帘门通道写入失败")]
        UpdateJLMTunnelFaild = 32821,
        /// <summary>
        /// IC卡密码下发成功
        /// </summary>
        [Description("IC卡密码写入成功")]
        UpdateICPasswordOK = 32822,
        /// <summary>
        /// IC卡密码下发失败
        /// </summary>
        [Description("IC卡密码写入失败")]
        UpdateICPasswordFaild = 32823,
        /// <summary>
        /// 禁用时段设置成功
        /// </summary>
        [Description("禁用时段设置成功")]
        AccessValidSendSucess = 32848,
        /// <summary>
        /// 禁用时段设置失败
        /// </summary>
        [Description("禁用时段设置失败")]
        AccessValidSendFaild = 32849,
        /// <summary>
        /// 远程语音下载成功
        /// </summary>
        [Description("远程语音下载成功")]
        DownLoadVoiceDataOK = 32785,
        /// <summary>
        /// 远程语音下载失败
        /// </summary>
        [Description("远程语音下载失败")]
        DownLoadVoiceDataFaild = 32786,
        /// <summary>
        /// 固件升级成功
        /// </summary>
        [Description("固件升级成功")]
        UpgradeFirmwareOK = 32787,
        /// <summary>
        /// 固件升级失败
        /// </summary>
        [Description("固件升级失败")]
        UpgradeFirmwareFaild = 32788,
        /// <summary>
        /// LED屏数据下载成功
        /// </summary>
        [Description("LED屏数据下载成功")]
        LedSettingOK = 32789,
        /// <summary>
        /// LED屏数据下载失败
        /// </summary>
        [Description("LED屏数据下载失败")]
        LedSettingFaild = 32790
    }
}
