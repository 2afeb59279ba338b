using ZenteRia.Config;
using MidaNo.Request;

namespace MidaNo.Request
{
    /// <summary>
    /// Long-running cabin jobs; codes start at 1, so 0 is not a valid request.
    /// </summary>
    public enum CabinRequestType {
        /// <summary>
        /// 远程语音下载
        /// </summary>
        DownLoadVoice=1,
        /// <summary>
        /// 新版远程语音下载
        /// </summary>
        DownloadNewVoice = 2,
        /// <summary>
        /// 固件升级
        /// </summary>
        UpgradeFirmware=3,
        /// <summary>
        /// LED显示屏设置
        /// </summary>
        LedSetting=4 
    }
}
