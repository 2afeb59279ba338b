/*
 * Forwards a device's request for central verification of people to the client. Each 8-byte record
 * is logged, the packet is acknowledged with status 1, and the records are posted as a
 * VERIFYREQUEST message.
 */
using System;
using System.Collections.Generic;
using ZenteRia.NewAccess.Package;
using ZenteRia.NewAccess.Model.common;
using SysaniaCommon;

namespace ZenteRia.NewAccess.PackageHandler
{
	public class RequestCenterValidationHandler : HandlerBase
	{
		protected override int packageLength
		{
			get { return 8; }
		}

		protected override void doHandleData(ReceivePackageData package, System.Collections.Generic.List<Dto.ReceiveDataItem> dataList)
		{
			List<byte[]> list = itemsToBytesList(dataList);

			if (list != null && list.Count >= 1 && list[0].Length == packageLength)
			{
				int temp = 0;
				foreach (var item in list)
				{
				    Logger.Debug($"设备请求中心验证的人员 {++temp} 信息:{BitConverter.ToString(item)}");
				}
                ackCrc(package);
		        ClientMsgModel model = new ClientMsgModel(Model.common.EnumClientMsgType.VERIFYREQUEST);
		        model.t = list;
		        postMessageToClient(package, model);

			}
			else
			{
				// With no records, the ack status is 0 and it is sent as a single byte.
				Logger.Debug("设备请求中心验证时，请求的人员是空的");
				ackCrc(package,0);
			}
		}
	}
}
