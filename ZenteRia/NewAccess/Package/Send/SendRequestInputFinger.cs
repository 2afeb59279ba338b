/*
 * Asks a tunnel's device to enroll a fingerprint with a What_GetFinger package. The body is always
 * 8 bytes: the card number in bytes 0-3 and the fingerprint CRC in bytes 4-7, each most
 * significant byte first.
 */
using ZenteRia.Model.Message;
using ZenteRia.NewAccess.Constant;
using ZenteRia.NewAccess.Service;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace ZenteRia.NewAccess.Package.Send
{
    /// <summary>
    /// 请求该外设录入指纹
    /// </summary>
    public class SendRequestInputFinger : SendTunnelPackage
    {
        /// <summary>
        /// The tunnelID and Wi keys are both required.
        /// </summary>
        public SendRequestInputFinger(InputNonSqlMessage message, long emt)
            : base(int.Parse(message.Parms["tunnelID"].ToString()), emt)
        {
            this.wi = int.Parse(message.Parms["Wi"].ToString());
            this.message = message;
        }

        public int wi
        {
            get;set;
         }
        public InputNonSqlMessage message
        {
            get;
            set;
        }

        public override string packageName
        {
            get { return "请求录入指纹"; }
        }

        public override PackageType packType
        {
            get { return PackageType.What_GetFinger; }
        }

        public override List<byte[]> getSendDatas()
        {
            byte[] temp = new byte[8];
            //IC卡号 + 指纹CRC号
            if (AccessEmployeeService.Instance.getEmployeeByWi(wi) != null)
            {
                // For example, ICCard 305419896 (0x12345678) is written as 12 34 56 78. A value
                // that does not parse as a uint throws.
                uint ICCard = uint.Parse(message.Parms["ICCard"].ToString());
                if (ICCard > 0)
                {
                    byte[] card = System.BitConverter.GetBytes(ICCard).Reverse().ToArray();
                    Array.Copy(card, 0, temp, 0, card.Length);
                }
                // A CRC of 0 leaves bytes 4-7 as zeros.
                uint CRC = uint.Parse(message.Parms["fingerCRC"].ToString());
                if (CRC > 0)
                {
                    byte[] cardno = System.BitConverter.GetBytes(CRC).Reverse().ToArray();
                    Array.Copy(cardno, 0, temp, 4, cardno.Length);
                }
            }
            datas.Add(temp);
            return base.getSendDatas();
        }
    }
}
