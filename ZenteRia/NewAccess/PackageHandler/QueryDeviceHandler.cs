/*
 * Handles the 1-byte reply to a device query. The reply counts as success only when exactly one
 * item arrives and its first byte is 1. In any other case a failure is logged and nothing else
 * happens.
 */
using SysaniaCommon;
using ZenteRia.NewAccess.Dto;
using System.Collections.Generic;

namespace ZenteRia.NewAccess.PackageHandler
{
    public class QueryDeviceHandler : HandlerBase
    {
        protected override int packageLength
        {
            get
            {
                return 1;
            }
        }
        protected override void doHandleData(Package.ReceivePackageData package, List<ReceiveDataItem> dataList)
        {
            var resultData = this.itemsToBytesList(dataList);
            if (resultData.Count != 1 || resultData[0][0] != 1)
            {
                Logger.Info("查询设备失败");
            }
            
        }
    }
}
