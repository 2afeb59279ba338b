/*
 * Saves the permission records a device uploads for a tunnel and reports the outcome to the
 * client. Records starting with 0xa2 become PriInfo entries tagged with the packet's tunnel. The
 * first two are marked as admins before the whole list is passed to AddPris.
 */
using ZenteRia.NewAccess.Dto;
using ZenteRia.NewAccess.Model;
using ZenteRia.NewAccess.Model.common;
using ZenteRia.NewAccess.Package;
using ZenteRia.NewAccess.Package.Send;
using ZenteRia.NewAccess.Service;
using System.Collections.Generic;

namespace ZenteRia.NewAccess.PackageHandler
{
	public class PriHandler : HandlerBase
	{
		protected override int packageLength
		{
			get { return 64; }
		}

		protected override void doHandleData(ReceivePackageData package, List<ReceiveDataItem> dataList)
		{
		    var bytes = itemsToBytesList(dataList);
		  
			List<PriInfo> list = new List<PriInfo>();
			ClientMsgModel model = null;
			SendPriPackage sendPackage =null;
			if (package.responsiveForCmd is SendPriPackage)
			{
				sendPackage = (SendPriPackage) package.responsiveForCmd;
			}

			foreach (var item in bytes)
			{
                //权限数据
                if (item[0] == 0xa2)
				{
					PriInfo pri = new PriInfo(item);
					pri.tunnelId = package.tunnelId;
					pri.tunnelIndex = package.tunnelIndex;
					list.Add(pri);

				}
			}
		    // Only the first two records by arrival order get adminNumber 1; with a single record,
		    // only that one is marked.
		    if (list.Count > 0)
		    {
                list[0].adminNumber = 1;
                if (list.Count > 1)
                {
                    list[1].adminNumber = 1;
                }

            }
			// On success the client gets a completion message and the ack carries status 1 and
			// four zero bytes. The stored send-package info for the tunnel is then deleted.
			if (AccessPriService.Instance.AddPris(package.tunnelId, list, package.deviceId, package.devName))
			{
                model = new ClientMsgModel(EnumClientMsgType.UPLOADPERC)
                {
                    businessType = 1999,
                    msg = string.Format("设备上传权限数据完成，操作完成！"),
                    CurrentValue = 1000000
                };
                postMessageToClient(package, model);
				ackCrc(package, 1, new byte[4]);
                AccessSendTunnelPackageService.Instance.delAccessSendTunnelPackageInfoByTunnelID(package.tunnelId);
			}
			else
			{
                // On failure, a completion message is posted only when the packet answers a
                // SendPriPackage, and the ack status is 0.
                if (sendPackage != null)
                {
                    model = new ClientMsgModel(EnumClientMsgType.UPLOADPERC)
                    {
                        businessType = 1999,
                        msg = string.Format("设备权限校验操作完成！"),
                        CurrentValue = 1000000
                    };
                    postMessageToClient(package, model);
                }
                
				ackCrc(package, 0, new byte[4]);
			}
			// Cleared whatever the save result.
			AccessTunnelRequestService.Instance.clearRequest(package.tunnelId, Constant.DeviceRequestType.DEL_ALL_AUTH);
		}
	}
}
