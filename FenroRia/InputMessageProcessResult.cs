/*
 * Result codes sent back for a login request.
 */
namespace FenroRia.Enum
{
    /// <summary>
    /// 登录请求的处理结果（回复中的Result）；3 为服务未运行（InputLoginMessage）
    /// </summary>
    public enum InputMessageProcessResult
    {
        OK = 0,
        WrongPWorUser = 1,
        StillLogin = 2,
    }
}
