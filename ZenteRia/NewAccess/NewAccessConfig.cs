/*
 * Loads the [newAccess] settings into one shared instance; until init runs, currentUser is null
 * and the keep-link seconds are 0.
 */
using SysaniaCommon;

namespace ZenteRia.NewAccess
{
    /// <summary>
    /// 新门禁的配置（config.ini 的 [newAccess] 节）
    /// </summary>
    public class NewAccessConfig
    {
        public static readonly NewAccessConfig Instance = new NewAccessConfig();

        private NewAccessConfig()
        {
        }

        /// <summary>
        /// 报文签名用的用户名（不超过 8 个 ASCII 字符）
        /// </summary>
        public string currentUser { get; private set; }

        /// <summary>
        /// 设备保持连接的秒数（按一个字节下发）
        /// </summary>
        public int newAccessTcpKeepLinkSeconds { get; private set; }

        public void init(string fileName)
        {
            currentUser = IniFileHelper.GetString("newAccess", "currentUser", "admin", fileName);
            // Readers clamp this with Math.Max(1, ...), so 0 or a negative value acts as one
            // second.
            newAccessTcpKeepLinkSeconds = IniFileHelper.GetInt("newAccess", "newAccessTcpKeepLinkSeconds", 30, fileName);
        }
    }
}
