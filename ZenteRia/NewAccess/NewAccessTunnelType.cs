/*
 * Numbers door directions from 2 to 9, pairing in and out for doors A, B and the cash room, with
 * single values for C and D; Description attributes hold the display text.
 */
using System.ComponentModel;

namespace ZenteRia.NewAccess
{
    /// <summary>
    /// 新权限通道类型
    /// 此为作为通道入门和通道出门的标识 在通道和事件上使用
    /// </summary>
    public enum NewAccessTunnelType
    {
        [Description("A门进方向")]
        AIN = 2,

        [Description("A门出方向")]
        AOUT = 3,

        [Description("B门进方向")]
        BIN = 4,

        [Description("B门出方向")]
        BOUT = 5,

        [Description("C门")]
        C = 6,

        [Description("D门")]
        D = 7,

        [Description("加钞间进方向")]
        CASHIN = 8,

        [Description("加钞间出方向")]
        CASHOUT = 9,
    }
}
