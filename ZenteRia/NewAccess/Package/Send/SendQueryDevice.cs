/*
 * Device query package. Its only payload is one byte holding the configured TCP keep-link seconds,
 * added to the inherited datas before the base builds the send data.
 */
using ZenteRia.NewAccess.Constant;
using System.Collections.Generic;

namespace ZenteRia.NewAccess.Package.Send
{
    /// <summary>
    /// 设备查询包
    /// </summary>
    public class SendQueryDevice : SendBase
    {
        public override string packageName => "设备查询包";

        public override List<byte[]> getSendDatas()
        {
            // The cast keeps only the low 8 bits, so a setting of 300 seconds is sent as 44.
            var data =  new byte[1] { (byte)NewAccessConfig.Instance.newAccessTcpKeepLinkSeconds };
            datas.Add(data);
            return base.getSendDatas();
        }

        public override PackageType packType => PackageType.QueryDevice;
    }
}
