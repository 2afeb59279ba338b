/*
 * Stores the schedule records a device uploads for a tunnel. Records of 16 bytes starting with
 * 0xa5 become ScheduleInfo entries saved through addScheduleS.
 */
using ZenteRia.NewAccess.Dto;
using ZenteRia.NewAccess.Model;
using ZenteRia.NewAccess.Package;
using ZenteRia.NewAccess.Service;
using System.Collections.Generic;

namespace ZenteRia.NewAccess.PackageHandler
{
	public class ScheduleHandler : HandlerBase
	{
		protected override int packageLength
		{
			get { return 16; }
		}

		protected override void doHandleData(ReceivePackageData package, List<ReceiveDataItem> dataList)
		{
		    var bytes = itemsToBytesList(dataList);
			List<ScheduleInfo> list = new List<ScheduleInfo>();
			foreach (var item in bytes)
			{
				if (item[0] == 0xa5)
				{
					ScheduleInfo schedule = new ScheduleInfo(item);
					list.Add(schedule);
				}
			}
			// The ack status follows the save result and carries four zero bytes. The DEL_ALL_SCHE
			// request is cleared in both cases.
			if(AccessScheduleService.Instance.addScheduleS(package.tunnelId, list))
			{
				ackCrc(package,1, new byte[4]);
			}
			else
			{
				ackCrc(package,0, new byte[4]);
			}
			AccessTunnelRequestService.Instance.clearRequest(package.tunnelId, Constant.DeviceRequestType.DEL_ALL_SCHE);
		}

	}
}
