/*
 * Builds the reply to a received request. The reply's type byte is the request's header byte 11
 * plus 128, its target tunnel is the request's header byte 3, and the given data becomes its only
 * body item.
 */
using SysaniaCommon;
using ZenteRia.NewAccess.Constant;
using ZenteRia.NewAccess.Package.Business;
using ZenteRia.NewAccess.Package.Send;
using ZenteRia.NewAccess.Service;

namespace ZenteRia.NewAccess.Package.Send
{
    /// <summary>
    /// 指令应答
    /// 0避免 日志不知道响应的是什么请求
    /// </summary>
    public class CommonAckPackage : SendBase
    {
        PackageType _pType;
        public CommonAckPackage(byte[] headerBytes , byte[] data)
            : base()
        {
            // packType returns this field, so the base constructor, which runs first, saw the
            // default value. This line and the next set the real type. For example, a request type
            // byte of 5 gives a reply type of 133.
            _pType = (PackageType)(headerBytes[11] + 128);
            header.packageType = (byte)_pType;
            header.deviceType = 128;
            header.targetTunnelIndex = (byte)headerBytes[3];
            datas.Add(data);
        }

        public override PackageType packType
        {
            get { return _pType; }
        }

        public override string packageName
        {
            get { return "通用应答包"; }
        }
    }
}
