/*
 * Lists the new access system's command categories, each with a Description text, where AllCmd at
 * -1 stands for every command.
 */
using System.ComponentModel;

namespace ZenteRia.Model.NewAccess
{
    public enum NewAccessCmdEnum
    {
        [Description("全部命令")]
        AllCmd = -1,
        /// <summary>
        /// None gets the implicit value 0, one past AllCmd's -1, and has an empty description.
        /// </summary>
        [Description("")]
        None,
        /// <summary>
        /// 远程控制命令
        /// </summary>
        [Description("远程控制命令")]
        RemoteCmd = 1,
        /// <summary>
        /// 权限下发命令
        /// </summary>
        [Description("权限下发命令")]
        SendPriCmd = 10,
        /// <summary>
        /// 联动控制命令
        /// </summary>
        [Description("联动控制命令")]
        LinkageCtrolCmd = 11,
        /// <summary>
        /// 复合命令
        /// </summary>
        [Description("复合命令")]
        compoundCmd = 99,
    }
}
