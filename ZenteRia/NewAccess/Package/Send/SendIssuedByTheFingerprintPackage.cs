/*
 * Sends one employee's fingerprint record, looked up by wi, to a tunnel. The record is 4 bytes of
 * card number, then 4 bytes of fingerprint CRC, both written most significant byte first, then the
 * template bytes. The whole record is one body item, which combolPackage cuts into frames of at
 * most 2048 bytes.
 */
using SysaniaCommon;
using ZenteRia.Model.Message;
using ZenteRia.NewAccess.Constant;
using ZenteRia.NewAccess.Model;
using ZenteRia.NewAccess.Package.Send;
using ZenteRia.NewAccess.Service;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace ZenteRia.NewAccess.Package.Send
{
    /// <summary>
    /// 下发指纹
    /// </summary>
    public class SendIssuedByTheFingerprintPackage : SendTunnelPackage
    {
        private int wi;
        public SendIssuedByTheFingerprintPackage(int wi, int srcTunneId, long emt)
            : base(srcTunneId, emt)
        {
            this.wi = wi;
        }

        /// <summary>
        /// This constructor reads the keys "TunneId" and "Wi" from Parms.
        /// </summary>
        public SendIssuedByTheFingerprintPackage(InputNonSqlMessage message, long emt)
            : base(
                int.Parse(message.Parms["TunneId"].ToString()), emt)
        {
            this.wi = int.Parse(message.Parms["Wi"].ToString());
        }
        public override List<byte[]> getSendDatas()
        {
            //根据人员的指纹信息 下发指纹数据
            Employee employee = AccessEmployeeService.Instance.getEmployeeByWi(wi);
            List<AccessFingerDataInfo> fingerInfo = AccessFingerCopyService.Instance.loadListByEmployeeWI(wi);
            // A record is built only when the employee exists and exactly one fingerprint entry
            // with a non-empty template is found.
            if (employee != null && fingerInfo != null && fingerInfo.Count == 1 && fingerInfo[0].fd != null && fingerInfo[0].fd.Length!= 0)
            {
                // The 8-byte prefix starts as zeros, so a card number or CRC that is not positive
                // is sent as four zero bytes.
                byte[] bytes = new byte[8 + fingerInfo[0].fd.Length];
                //先填充 IC卡
                if (employee.cardId > 0)
                {
                    // Reversing the bytes puts the most significant byte first.
                    byte[] iccard = System.BitConverter.GetBytes(employee.cardId).Reverse().ToArray();
                    Array.Copy(iccard,0,bytes,0,iccard.Length);
                }
                //再填充 指纹CRC码
                if (employee.fingerId > 0)
                {
                    Logger.Debug(string.Format("当前人员WI：{0}， 指纹CRC：{1} 卡号：{2}",employee.wi,employee.fingerId.ToString("X"), employee.cardId.ToString("X")));
                    byte[] fingerid = System.BitConverter.GetBytes(employee.fingerId).Reverse().ToArray();
                    Array.Copy(fingerid, 0, bytes, 4, fingerid.Length);
                }
                //最后填充 指纹模板数据
                Array.Copy(fingerInfo[0].fd, 0, bytes, 8, fingerInfo[0].fd.Length);

                datas.Add(bytes);
            }

            // Apart from anything appended earlier, datas is empty when no record was built, and
            // the method then returns null.
            if (datas != null && datas.Count > 0)
            {
                return combolPackage();
            }
            return null;
        }

        public override void updateCmdAckTypeByEtm(AckType ack, long etm)
        {
        }
        public override string packageName
        {
            get { return "下发指纹"; }
        }

        public override PackageType packType
        {
            get { return PackageType.GetFingerPrintData; }
        }
    }
}
