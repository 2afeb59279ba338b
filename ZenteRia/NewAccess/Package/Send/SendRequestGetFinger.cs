/*
 * Asks the device on a tunnel to upload a person's fingerprint. The person is looked up by wi only
 * when getSendDatas runs, not at construction. Their card number and fingerprint CRC then form an
 * 8-byte body under packet type What_GetFinger.
 */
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
    /// 有密码的才有效
    /// 向个人指定的设备请求上传指纹
    /// </summary>
    public class SendRequestGetFinger : SendTunnelPackage
    {
        public int wi;
        public SendRequestGetFinger(int wi, int srcTunneId, long emt)
            : base(srcTunneId, emt)
        {
            this.wi = wi;
        }
        /// <summary>
        /// This constructor reads the keys "TunneId" and "Wi", not "tunnelID"; a non-numeric value
        /// for either throws.
        /// </summary>
        public SendRequestGetFinger(InputNonSqlMessage message, long emt)
            : base(
                int.Parse(message.Parms["TunneId"].ToString()), emt)
        {
            this.wi = int.Parse(message.Parms["Wi"].ToString());
        }
        public override List<byte[]> getSendDatas()
        {
            // An 8-byte body: big-endian card number at 0 and fingerprint CRC at 4. If the person
            // is not found, it is sent as all zeros.
            byte[] temp = new byte[8];
            //IC卡号 + 指纹CRC号
            Employee employee = AccessEmployeeService.Instance.getEmployeeByWi(wi);
            if (employee != null)
            {
                // A card number of zero or less leaves bytes 0–3 as zeros. For a 4-byte card
                // 0x01020304, bytes 0–3 become 01 02 03 04.
                if(employee.cardId > 0 )
                {
                    byte[] card = System.BitConverter.GetBytes(employee.cardId).Reverse().ToArray();
                    Array.Copy(card, 0, temp, 0, card.Length);
                }
                if(employee.fingerId > 0)
                {
                    // Reverse turns the little-endian output of BitConverter into big-endian byte
                    // order.
                    byte[] finger = System.BitConverter.GetBytes(employee.fingerId).Reverse().ToArray();
                    Array.Copy(finger, 0, temp, 4, finger.Length);
                }
            }
            // The body is added even when the person lookup fails, so a device can receive all
            // zeros.
            datas.Add(temp);
            return base.getSendDatas();
        }

        public InputNonSqlMessage message
        {
            get;
            set;
        }
            public override string packageName
        {
            get { return "请求上传指纹"; }
        }

        /// <summary>
        /// This is the same packet type that SendRequestInputFinger uses; only the source of the
        /// card and CRC differs.
        /// </summary>
        public override PackageType packType
        {
            get { return PackageType.What_GetFinger; }
        }
    }
}
