/*
 * Checks the permission CRC that a device reports for a tunnel against the stored priCrc, and
 * starts a permission resync when they differ. On a mismatch the tunnel's permissions and combos
 * are deleted and the device CRC is queued in deviceTunnelMapCrc under the Pri type. When the
 * packet answers a SendVeriyPriPackage, the client also gets a progress message and a
 * SendPriPackage becomes its current send package. Both outcomes ack with status 1: the payload is
 * 0x00 on a mismatch and 0x01 on a match.
 */
using SysaniaCommon;
using ZenteRia.NewAccess.Dto;
using ZenteRia.NewAccess.Model;
using ZenteRia.NewAccess.Model.common;
using ZenteRia.NewAccess.Package;
using ZenteRia.NewAccess.Package.Send;
using ZenteRia.NewAccess.Service;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace ZenteRia.NewAccess.PackageHandler
{
    /// <summary>
    /// Compares the permission CRC reported by the device with the stored one.
    /// </summary>
    public class VerifyPriHandler : HandlerBase
    {
        protected override int packageLength
        {
            get
            {
                return 4;
            }
        }
        protected override void doHandleData(ReceivePackageData package, List<ReceiveDataItem> dataList)
        {
            // Holds one byte array per data item. A well-formed reply has exactly one, holding the
            // 4-byte CRC.
            var priCrc = this.itemsToBytesList(dataList);
            ClientMsgModel endCheck = null;
            SendVeriyPriPackage veriyPriPackage = null;
            // responsiveForCmd is the command this packet answers. Client messages and the
            // follow-up permission request happen only when it is a SendVeriyPriPackage.
            if (package.responsiveForCmd is SendVeriyPriPackage)
            {
                veriyPriPackage = (SendVeriyPriPackage)package.responsiveForCmd;
            }
            // For example, two items, or one item of 3 bytes, fail this test and go to the error
            // branch, which sends no ack.
            if (priCrc.Count == 1 && priCrc[0].Length == packageLength)
            {
                // BitConverter uses the host byte order. On a little-endian machine, bytes 78 56
                // 34 12 give 0x12345678.
                var crc = BitConverter.ToUInt32(priCrc[0], 0);
                // The tunnel is found by package.id and tunnelIndex, whereas VerifyTimeHandler
                // uses package.deviceId.
                var devTunnel = AccessTunnelService.Instance.getTunelByIdAndTunnelId(package.id, package.tunnelIndex);
                if (devTunnel != null)
                {
                    // On a mismatch, stored permissions and combos for the tunnel are cleared. The
                    // device CRC is queued once per tunnel so it can be saved after the data
                    // resync.
                    if (crc != devTunnel.priCrc)
                    {
                        Logger.Debug("权限校验不通过，需要重新同步权限");
                        AccessPriService.Instance.deleteByTunnel(package.tunnelId);
                        AccessComboService.Instance.deleteByTunnel(package.tunnelId);
                        // If an entry for this tunnel already exists, nothing is added, so the
                        // earlier queued CRC is kept and not replaced by this one.
                        if (!deviceTunnelMapCrc.Any((obj) => { return obj.tunnelId == package.tunnelId && obj.crcType == NewAccessCRCEnumType.Pri; }))
                        {
                            deviceTunnelMapCrc.Add(new NewAccessCRC()
                            {
                                tunnelId = package.tunnelId,
                                tunnelIndex = package.tunnelIndex,
                                CrcValues = BitConverter.GetBytes(crc),
                                crcType = NewAccessCRCEnumType.Pri
                            });
                        }

                        // Only an operator-started verify queues a request for permission data and
                        // posts progress. The ack is sent either way.
                        if (veriyPriPackage!=null)
                        {
                            endCheck = new ClientMsgModel(Model.common.EnumClientMsgType.OperationResult);
                            endCheck.businessType = 103;
                            // X formats as uppercase hex without padding, so 0x00AB12CD prints as
                            // AB12CD.
                            endCheck.msg = string.Format("设备上传权限CRC：{0} 等待上传权限数据...", crc.ToString("X"));
                            postMessageToClient(package, endCheck);
                            // 发送权限数据
                            SendPriPackage priPackage = new SendPriPackage(package.tunnelId, CommonHandler.DateTimeTolong(DateTime.Now));
                            package.client.currentSendPackage = priPackage;
                        }
                        ackCrc(package, 1, new byte[1]);
                        return;
                    }

                    if (veriyPriPackage!=null)
                    {
                        endCheck = new ClientMsgModel(Model.common.EnumClientMsgType.OperationResult);
                        // The match and length-error messages use businessType 1999 with
                        // CurrentValue 1000000. The mismatch message uses 103 and leaves
                        // CurrentValue unset.
                        endCheck.businessType = 1999;
                        endCheck.msg = string.Format("设备上传权限CRC：{0} 权限数据一致，校验完成！", crc.ToString("X"));
                        endCheck.CurrentValue = 1000000;
                        postMessageToClient(package, endCheck);
                    }
                    ackCrc(package, 1, new byte[] { 0x01 });
                    return;
                }
                // No tunnel matches this device, so no ack is sent.
                Logger.Error("找不到对应的通道！");
            }
            else
            {
                // The error message is posted only when answering a SendVeriyPriPackage, and the
                // device gets no ack either way.
                if (veriyPriPackage != null)
                {
                    endCheck = new ClientMsgModel(Model.common.EnumClientMsgType.OperationResult);
                    endCheck.businessType = 1999;
                    endCheck.msg = string.Format("设备上传权限CRC异常，请重试！");
                    endCheck.CurrentValue = 1000000;
                    postMessageToClient(package, endCheck);
                }
                Logger.Error("权限包的长度不匹配");
            }
        }
    }
}
