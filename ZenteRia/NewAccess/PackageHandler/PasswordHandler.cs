/*
 * Reads a tunnel's public and force passwords from a single 16-byte record and saves both through
 * AccessPasswordService. The first 8 bytes hold the public password and the last 8 hold the force
 * password.
 */
using System;
using System.Collections.Generic;
using ZenteRia.NewAccess.Package;
using ZenteRia.NewAccess.Model;
using ZenteRia.NewAccess.Service;
using ZenteRia.NewAccess.Dto;

namespace ZenteRia.NewAccess.PackageHandler
{
	public class PasswordHandler : HandlerBase
	{
		protected override int packageLength
		{
			get { return 16; }
		}

		protected override void doHandleData(ReceivePackageData package, List<ReceiveDataItem> dataList)
		{
			var bytes= itemsToBytesList(dataList);
			
				// Only exactly one full record is stored. Any other shape is still acknowledged
				// with status 1, but without the four-byte payload.
				if (bytes.Count == 1 && bytes[0].Length == packageLength)
				{
					byte[] passwordForPublic = new byte[8];
					byte[] passwordForForce = new byte[8];
					Array.Copy(bytes[0], 0, passwordForPublic, 0, 8);
					Array.Copy(bytes[0], 8, passwordForForce, 0, 8);
					PaswordInfo paswordInfoForPublic = new PaswordInfo(1, passwordForPublic);
					PaswordInfo paswordInfoForForce = new PaswordInfo(2, passwordForForce);
					AccessPasswordService.Instance.updatePublicPassword(package.tunnelId, paswordInfoForPublic.password);
					AccessPasswordService.Instance.updateForcePassword(package.tunnelId, paswordInfoForForce.password);
				    ackCrc(package, 1, new byte[4]);
				}
				else
				{
					ackCrc(package, 1);
				}
			 
		
		}
	}
}
