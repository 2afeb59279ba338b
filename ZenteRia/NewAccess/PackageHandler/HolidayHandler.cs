/*
 * Stores the holiday records a device uploads for a tunnel. Records of 512 bytes starting with
 * 0xa4 become HolidayInfo entries, and all of them are passed to addHolidays in one call.
 */
using ZenteRia.NewAccess.Dto;
using ZenteRia.NewAccess.Model;
using ZenteRia.NewAccess.Package;
using ZenteRia.NewAccess.Service;
using System.Collections.Generic;

namespace ZenteRia.NewAccess.PackageHandler
{
	public class HolidayHandler : HandlerBase
	{
		protected override int packageLength
		{
			get { return 512; }
		}

		protected override void doHandleData(ReceivePackageData package, List<ReceiveDataItem> dataList)
		{
		    var bytes = itemsToBytesList(dataList);
			List<HolidayInfo> list = new List<HolidayInfo>();
			foreach (var item in bytes)
			{
				if (item[0] == 0xa4)
				{
					HolidayInfo newInfo = new HolidayInfo(item);
					list.Add(newInfo);
				}
			}
			// The ack status follows the save result and carries four zero bytes. The DEL_ALL_HOLI
			// request is cleared in both cases.
			if(AccessHolidayService.Instance.addHolidays(package.tunnelId, list))
			{
				ackCrc(package, 1, new byte[4]);
			}
			else
			{
				ackCrc(package, 0, new byte[4]);
			}
			AccessTunnelRequestService.Instance.clearRequest(package.tunnelId, Constant.DeviceRequestType.DEL_ALL_HOLI);
		}
	}
}
