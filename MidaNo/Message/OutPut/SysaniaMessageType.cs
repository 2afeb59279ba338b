using System;
using System.ComponentModel;

namespace MidaNo.Message.OutPut
{
    /// <summary>
    /// 消息类型
    /// </summary>
    [Serializable]
    public enum SysaniaMessageType : byte
    {
        /// <summary>
        /// Backed by byte, so every value must stay within 0 to 255.
        /// </summary>
        [Description("初始类型")]
        Default = 0x00, 

        /// <summary>
        /// 设备树
        /// </summary>
        [Description("设备树")]
        RefreshRegionTree = 0x01, 

        /// <summary>
        /// 事件
        /// </summary>
        [Description("事件")]
        RefreshEvent = 0x02, 

        /// <summary>
        /// 确认事件
        /// </summary>
        [Description("确认事件")]
        ConfrimEvent = 0x03, 

        /// <summary>
        /// 删除控制器
        /// </summary>
        [Description("删除控制器")]
        DeleteDevice = 0x04, 

        /// <summary>
        /// 服务端事件
        /// </summary>
        [Description("服务器事件")]
        ServerMessage = 0x05, 

        /// <summary>
        /// 中心验证
        /// </summary>
        [Description("中心验证")]
        CenterConfirm = 0x06, 

        /// <summary>
        /// 新辰事件
        /// </summary>
        [Description("新辰事件")]
        XinChenEvent = 0x07, 

        /// <summary>
        /// 新辰状态
        /// </summary>
        [Description("新辰状态")]
        XinChenStatus = 0x08, 

        /// <summary>
        /// 登录
        /// </summary>
        [Description("请求登录")]
        LoginRequest = 0x09, 

        /// <summary>
        /// 不需要Receipt
        /// </summary>
        [Description("请求操作")]
        SQLWithNoReceipt = 0x0A, 

        /// <summary>
        /// 里面是SQL语句需要返回Recipt
        /// </summary>
        [Description("请求查询")]
        SQLWithReceipt = 0x0B,

        /// <summary>
        /// 弹窗事件
        /// </summary>
        [Description("弹窗事件")]
        PopupEvent = 0x0C,

        /// <summary>
        /// 非SQL请求
        /// </summary>
        [Description("非SQL请求")]
        NonSqlControlCmd = 0x3B,

        /// <summary>
        /// 服务端业务消息
        /// </summary>
        [Description("服务端业务消息")]
        SysaniaServerMsg = 0x3D,

        /// <summary>
        /// 通用进度条消息
        /// </summary>
        [Description("通用进度条消息")]
        ProgressbarMsg = 0x63

    }

    /// <summary>
    /// Values are not in order and have gaps (12 after 2, 500 before 100, 1999 at the end); the
    /// numbers travel in the popupEventModelType element, so existing values must never be
    /// renumbered.
    /// </summary>
    [Serializable]
    public enum PopupEventModelType
    {
        /// <summary>
        /// 普通消息:只是单纯的显示消息出来
        /// </summary>
        [Description("普通消息")]
        ordinary = 0,
        /// <summary>
        /// 中心验证:中心验证消息特殊处理
        /// </summary>
        [Description("中心验证消息处理")]
        centerForValidation = 1,

        /// <summary>
        /// 设备同步消息:去服务器同步设备状态
        /// </summary>
        [Description("设备状态同步")]
        DeviceStatusSyn=2,

        /// <summary>
        /// 权限下发第一次发送信息
        /// </summary>
        [Description("权限下发第一次发送信息")]
        PriSendProgressbarFirstMsg = 12,

        /// <summary>
        /// 权限下发进度条
        /// </summary>
        [Description("权限下发进度条")]
        PriSendProgressbarMsg = 3,

        /// <summary>
        /// Value 4 carries the current progress of a permission send, the kind whose data matches
        /// PriSendCurrentProgressMsgModel.
        /// </summary>
        [Description("权限下发当前进度")]
        PriSendCurrentProgress = 4,
        #region EventInfo

        /// <summary>
        /// 失败异常消息
        /// </summary>
        [Description("失败异常消息")]
        failure = 500,
        #endregion


        /// <summary>
        /// 远程指纹录入
        /// </summary>
        [Description("远程指纹录入第一个消息")]
        finger_input_first = 100,

        #region 业务进度条处理
        /// <summary>
        /// 通用进度条
        /// </summary>
        [Description("进度条弹窗")]
        progressbar_popup = 99,

        /// <summary>
        /// 进度条补偿值
        /// </summary>
        [Description("进度条补偿值")]
        progressbar_offset_value=103,

        /// <summary>
        /// 进度条完成
        /// </summary>
        [Description("进度条完成")]
        progressbar_finished=1999
        #endregion
    }
}
