using System.ComponentModel;

namespace ZenteRia.Model.Event
{
    /// <summary>
    /// 新门禁系统  验证事件
    /// </summary>
    public enum NewAccessEventType
    {
        /// <summary>
        /// 验证失败 （出门按钮光感自触发验证事件）
        /// </summary>
        [Description("验证失败")]
        verify_failed = 41217,
        /// <summary>
        /// 单人验证成功
        /// </summary>
        [Description("单人验证成功")]
        single_verify_succeed = verify_failed + 1,
        /// <summary>
        /// 多人中任何一个验证通过
        /// </summary>
        [Description("多人中任何一个验证通过")]
        any_verify_succeed = single_verify_succeed + 1,
        /// <summary>
        /// 全部验证通过
        /// </summary>
        [Description("全部验证通过")]
        full_verify_succeed = any_verify_succeed + 1,
        /// <summary>
        /// 无效卡（卡号合法，但没有授权）
        /// </summary>
        [Description("无效卡")]
        invalid_card = full_verify_succeed + 1,
        /// <summary>
        /// 无效指纹（指纹号合法，但没有授权）
        /// </summary>
        [Description("无效指纹")]
        invalid_fingerprint =  invalid_card + 1,

        /// <summary>
        /// 密码错误
        /// </summary>
        [Description("密码错误")]
        wrong_password = 41344,
        /// <summary>
        /// 个人密码正确
        /// </summary>
        [Description("个人密码正确")]
        correct_personal_password,
        /// <summary>
        /// 公共密码正确
        /// </summary>
        [Description("公共密码正确")]
        public_personal_password,
        /// <summary>
        /// 请求中心验证
        /// </summary>
        [Description("请求中心验证")]
        request_center_validation = 41248,
        /// <summary>
        /// 门禁设备离线
        /// </summary>
        [Description("门禁设备离线")]
        offline_access_control_device = 41264,
    }
    /// <summary>
    /// 新门禁系统  系统与(一对四)设备状态 
    /// </summary>
    public enum NewAccessSysAndLockerStatus
    {
        // 系统状态
        /// <summary>
        /// 开门状态
        /// </summary>
        [Description("开门状态")]
        door_opened = 45313,
        /// <summary>
        /// 断线状态
        /// </summary>
        [Description("断线状态")]
        offline_state,
        /// <summary>
        /// 关门闭锁状态
        /// </summary>
        [Description("关门闭锁状态")]
        door_closed_shutting,
        /// <summary>
        /// 开锁故障
        /// </summary>
        [Description("开锁故障")]
        unlocking_malfunction =  door_closed_shutting+2,
        /// <summary>
        /// 闭锁故障
        /// </summary>
        [Description("闭锁故障")]
        shutting_malfunction =  unlocking_malfunction+1,
        /// <summary>
        /// 开门超时报警
        /// </summary>
        [Description("开门超时")]
        door_open_overtime =  shutting_malfunction+3,
        /// <summary>
        /// 锁具的紧急开按键按下
        /// </summary>
        [Description("发送紧急开命令")]
        sbe_open_press,
        /// <summary>
        /// 锁具的紧急关按键按下
        /// </summary>
        [Description("发送紧急关命令")]
        sbe_close_press,
        /// <summary>
        /// 锁具的紧急复位按键按下
        /// </summary>
        [Description("发送复位命令")]
        sr_press,
        /// <summary>
        /// 外门开锁按键按下
        /// </summary>
        [Description("发送外门开锁命令")]
        outside_door_open_bt_press,
        /// <summary>
        /// 内门开锁按键按下
        /// </summary>
        [Description("发送内门开锁命令")]
        inside_door_open_bt_press,
        /// <summary>
        /// C门开锁按键按下
        /// </summary>
        [Description("发送C门开锁命令")]
        c_door_open_bt_press,
        /// <summary>
        /// d门开锁按键按下
        /// </summary>
        [Description("发送D门开锁命令")]
        d_door_open_bt_press,
        /// <summary>
        /// 锁具的状态
        /// </summary>
        [Description("开门")]
        single_lock_door_opened = 45345,
        /// <summary>
        /// 非法入侵
        /// </summary>
        [Description("非法入侵")]
        single_illegal_invasion,
        /// <summary>
        /// 关门上锁
        /// </summary>
        [Description("关门上锁")]
        single_close_the_door_and_lock_it,
        /// <summary>
        /// 锁故障
        /// </summary>
        [Description("锁故障")]
        single_lock_fault,
        /// <summary>
        /// 撤防
        /// </summary>
        [Description("撤防")]
        single_withdraw_a_garrison,
        /// <summary>
        /// 设防
        /// </summary>
        [Description("设防")]
        single_set_up_defences,
        /// <summary>
        /// 锁闭
        /// </summary>
        [Description("锁闭")]
        single_belock,
        /// <summary>
        /// 取消闭锁
        /// </summary>
        [Description("取消闭锁")]
        single_cancel_the_closure,
        /// <summary>
        /// 开门超时
        /// </summary>
        [Description("开门超时")]
        single_open_the_door_a_timeout,
        /// <summary>
        /// 胁迫报警
        /// </summary>
        [Description("胁迫报警")]
        duress_alarm  = 45605,

        /// <summary>
        /// 加钞间-非法入侵
        /// </summary>
        [Description("加钞间-非法入侵")]
        AddNotesBetween_illegal_invasion = 45320,

        /// <summary>
        /// 加钞间-设防
        /// </summary>
        [Description("加钞间-设防")]
        AddNotesBetween_fortify = 45329,

        /// <summary>
        /// 加钞间-撤防
        /// </summary>
        [Description("加钞间-撤防")]
        AddNotesBetween_withdraw = 45330,

        /// <summary>
        /// 加钞间-震动报警
        /// </summary>
        [Description("加钞间-震动报警")]
        AddNotesBetween_vibration_alarm = 45331,

        /// <summary>
        /// 加钞间-切割报警
        /// </summary>
        [Description("加钞间-切割报警")]
        AddNotesBetween_cutting_alarm = 45332,

        /// <summary>
        /// 加钞间-切割报警解除
        /// </summary>
        [Description("加钞间-切割报警解除")]
        AddNotesBetween_cutting_alarm_removed = 45333,
    }
    /// <summary>
    /// These values look like the lock-event codes in NewAccessSysAndLockerStatus with the 0xB100
    /// (45312) header removed. door_opened is 1 here and 45313 there, and single_lock_door_opened
    /// is 1 + 32 = 33 here and 45345 there.
    /// </summary>
    public enum NewAccessSysAndSingleLockerStatus
    {
        // 系统状态
        /// <summary>
        /// 开门状态
        /// </summary>
        [Description("开门状态")]
        door_opened = 1,
        /// <summary>
        /// 非法入侵
        /// </summary>
        [Description("非法入侵")]
        illegal_invasion,
        /// <summary>
        /// 关门上锁
        /// </summary>
        [Description("关门上锁")]
        door_closed_shutting,
        /// <summary>
        /// 锁故障
        /// </summary>
        [Description("锁故障")]
        lock_fault,
        /// <summary>
        /// 撤防
        /// </summary>
        [Description("撤防")]
        withdraw_a_garrison,
        /// <summary>
        /// 设防
        /// </summary>
        [Description("设防")]
        set_up_defences,
        /// <summary>
        /// 闭锁
        /// </summary>
        [Description("闭锁")]
        lock_shutting,
        /// <summary>
        /// 取消闭锁
        /// </summary>
        [Description("取消闭锁")]
        cancel_the_closure,
         /// <summary>
         /// 开门超时
         /// </summary>
        [Description("开门超时")]
        door_open_overtime,
        /// <summary>
        /// 锁具的紧急开按键按下
        /// </summary>
        [Description("发送紧急开命令")]
        sbe_open_press,
        /// <summary>
        /// 锁具的紧急关按键按下
        /// </summary>
        [Description("发送紧急关命令")]
        sbe_close_press,
        /// <summary>
        /// 锁具的紧急复位按键按下
        /// </summary>
        [Description("发送复位命令")]
        sr_press,
        /// <summary>
        /// 外门开锁按键按下
        /// </summary>
        [Description("发送外门开锁命令")]
        outside_door_open_bt_press,
        /// <summary>
        /// 内门开锁按键按下
        /// </summary>
        [Description("发送内门开锁命令")]
        inside_door_open_bt_press,
        /// <summary>
        /// C门开锁按键按下
        /// </summary>
        [Description("发送C门开锁命令")]
        c_door_open_bt_press,
        /// <summary>
        /// d门开锁按键按下
        /// </summary>
        [Description("发送D门开锁命令")]
        d_door_open_bt_press,
        /// <summary>
        /// 锁具的状态
        /// </summary>
        [Description("开门")]
        single_lock_door_opened = NewAccessSysAndSingleLockerStatus.door_opened+32 ,
        /// <summary>
        /// 非法入侵
        /// </summary>
        [Description("非法入侵")]
        single_illegal_invasion,
        /// <summary>
        /// 关门上锁
        /// </summary>
        [Description("关门上锁")]
        single_close_the_door_and_lock_it,
        /// <summary>
        /// 锁故障
        /// </summary>
        [Description("锁故障")]
        single_lock_fault,
        /// <summary>
        /// 撤防
        /// </summary>
        [Description("撤防")]
        single_withdraw_a_garrison,
        /// <summary>
        /// 设防
        /// </summary>
        [Description("设防")]
        single_set_up_defences,
        /// <summary>
        /// 锁闭
        /// </summary>
        [Description("锁闭")]
        single_belock = 39,
        /// <summary>
        /// 取消闭锁
        /// </summary>
        [Description("取消闭锁")]
        single_cancel_the_closure = 40,
        /// <summary>
        /// 开门超时
        /// </summary>
        [Description("开门超时")]
        single_open_the_door_a_timeout,
        /// <summary>
        /// 胁迫报警
        /// </summary>
        [Description("胁迫报警")]
        duress_alarm = 45605,
    }
}
