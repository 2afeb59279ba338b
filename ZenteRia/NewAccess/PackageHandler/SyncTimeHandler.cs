/*
 * Checks a device's reply to a time sync, where a single one-byte record of 0x01 counts as
 * success.
 */
using SysaniaCommon;
using ZenteRia.NewAccess.Dto;
using ZenteRia.NewAccess.Package;
using System.Collections.Generic;

namespace ZenteRia.NewAccess.PackageHandler
{
	public class SyncTimeHandler: HandlerBase
	{
		protected override int packageLength
		{
			get { return 1; }
		}

		protected override void doHandleData(ReceivePackageData package, List<ReceiveDataItem> dataList)
		{
		    var bytes = itemsToBytesList(dataList);
			
		    // Failure is only logged; no ack is sent and nothing else changes.
		    if (bytes.Count != 1 || bytes[0][0] != 0x01)
		    {
                Logger.Info("同步时间失败");
		    }
		    
		}
	}
}
