/*
 * Single shared instance that builds an IntercomServer from the terminals and clients saved in
 * IPIntercomSettings and starts it on the saved port and call timeout. server is assigned only
 * after Start returns, so when any step throws it keeps its earlier value, which is null before
 * the first success. The error is then logged and handed to onError.
 */
using System;
using IPIntercom;
using SysaniaCommon;

namespace ZenteRia.IPCamera
{
    /// <summary>
    /// IP 对讲服务：用 IPIntercomSettings 中的基本设置、终端和人员启动对讲服务器
    /// </summary>
    public class IPCameraManagement
    {
        public static readonly IPCameraManagement Instance = new IPCameraManagement();

        private IPCameraManagement()
        {
        }

        /// <summary>
        /// 启动后的对讲服务器
        /// </summary>
        public IntercomServer server { get; private set; }

        /// <summary>
        /// 启动失败(如端口被占用)时经 onError 报告原因并返回 false
        /// </summary>
        public bool init(Action<string> onError)
        {
            try
            {
                IntercomServer s = new IntercomServer();
                // Each saved row is read as three strings in stored key order.
                foreach (string[] t in IPIntercomSettings.terminals)
                    s.AddTerminal(t[0], t[1], t[2]);
                foreach (string[] c in IPIntercomSettings.clients)
                    s.AddClient(c[0], c[1], c[2]);
                s.Start(IPIntercomSettings.port, IPIntercomSettings.callTimeout);
                server = s;
                return true;
            }
            catch (Exception ex)
            {
                Logger.Exception(ex);
                onError(string.Format("IP对讲服务启动失败(端口{0}): {1}", IPIntercomSettings.port, ex.Message));
                return false;
            }
        }
    }
}
