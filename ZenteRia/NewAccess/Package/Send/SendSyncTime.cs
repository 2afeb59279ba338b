/*
 * Time-sync package. getSendDatas fills a 6-byte buffer with the local time through
 * DataFillBytes.fillDateTime and adds it to datas. The base then assembles the send data, and the
 * byte layout is up to fillDateTime.
 */
using System;
using System.Collections.Generic;
using System.Web;

using SysaniaCommon;
using SysaniaCommon.Text;

using ZenteRia.NewAccess.Constant;

namespace ZenteRia.NewAccess.Package.Send
{
    /// <summary>
    /// 校时数据包
    /// </summary>
    public class SendSyncTime : SendBase
    {
        public override string packageName => "校时包";

        public override List<byte[]> getSendDatas()
        {
            var time = new byte[6];
            DataFillBytes.fillDateTime(time, DateTime.Now);
            datas.Add(time);
            return base.getSendDatas();
        }

        public override PackageType packType => PackageType.SyncTimeCmd;
    }
}
