/*
 * Lists device actions; UpdateDevDID, value 0, is its only member.
 */
using System.ComponentModel;

namespace ZenteRia.NewAccess
{
    /// <summary>
    /// 基础权限设备动作
    /// </summary>
    public enum NewAccessDeviceActionType
    {
        [Description("更新设备DID")]
        UpdateDevDID = 0,
    }
}
