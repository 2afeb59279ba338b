/*
 * Sends the device's N+1 card rule from its NCARDS row through SendNCards. The built card is kept
 * so that doUpdate can compare the device's answer against it. Card numbers pass through
 * getCardId, which, for nType 1, shifts IDs above FingerID down by that offset before sending.
 */
using SysaniaCommon;
using ZenteRia.Config;
using System;
using System.Linq;

namespace MidaNo.Request
{
    //N+1卡
    public class SendNCardsRequest : AccessDeviceRequestBase
    {//发送
        /// <summary>
        /// Set by SendRequest, and doUpdate compares against it, so SendRequest must run first.
        /// </summary>
        private NCARD localCard;
        /// <summary>
        /// Filled from the row's nType while parsing, and used for every card ID conversion that
        /// follows in the same pass.
        /// </summary>
        byte nType = 0;
        public SendNCardsRequest(DeviceBase device)
            : base(device)
        {
            NeedAnswerRequest = true;
        }

        public override string RequestName
        {
            get
            {
                return "更新N+1卡权限";
            }
        }

        /// <summary>
        /// Prefers column fN, and falls back to column icN when fN reads "0".
        /// </summary>
        private byte getTunnel(System.Data.DataRow row, int index)
        {
            if (row[string.Format("f{0}", index)].ToString() != "0")
            {
                return byte.Parse(row[string.Format("f{0}", index)].ToString());
            }
            else
            {
                return byte.Parse(row[string.Format("ic{0}", index)].ToString());
            }
        }

        public override int SendRequest(byte[] buffer)
        {
            int ret = 0;
            // Only the first NCARDS row for the device is used. With no row, 0 is returned and
            // localCard keeps its previous value.
            var dt = localDataBase.localRequestDataTable(string.Format("select * from NCARDS where di={0} ", controller.di));
            if (dt != null && dt.Rows.Count > 0)
            {
                localCard = getNCardFromDataBase(dt.Rows[0]);
                ret = ImportDll.SendNCards(buffer, 1, localCard);
            }
            return ret;
        }

        /// <summary>
        /// For nType 1, an ID above FingerID is reduced by FingerID when sending, and raised by it
        /// when send is false. With FingerID 100000, for example, 100005 is sent as 5. IDs at or
        /// below FingerID, and every other type, pass through unchanged.
        /// </summary>
        private long getCardId(long id, byte ntype, bool send = true)
        {
            if (ntype == 1)
            {
                if (id > SysaniaServerInfo.FingerID)
                {
                    if (send)
                    {
                        id = id - SysaniaServerInfo.FingerID;
                    }
                    else
                    {
                        id = id + SysaniaServerInfo.FingerID;
                    }
                }
            }
            return id;
        }

        private NCARD getNCardFromDataBase(System.Data.DataRow row)
        {
            NCARD card = new NCARD();
            card.Cards = new long[15];
            if (row != null)
            {
                // nType is read before CardNum and C1..C15 because their conversion depends on it.
                nType = byte.Parse(row["nType"].ToString());
                card.CardsCount = byte.Parse(row["CardsCount"].ToString());
                card.CardNum = getCardId(long.Parse(row["CardNum"].ToString()), nType);
                card.TunnelEnable = ushort.Parse(row["TunnelEnable"].ToString());
                // An empty WorkTime column leaves the field at its default.
                if (!string.IsNullOrEmpty(row["WorkTime"].ToString()))
                {
                    card.WorkTime = byte.Parse(row["WorkTime"].ToString());
                }
                // Up to 15 member cards come from columns C1 to C15. A null or blank column leaves
                // its slot at 0.
                for (int i = 0; i < 15; ++i)
                {
                    string column = string.Format("C{0}", (i + 1));
                    if (row[column] != null && !string.IsNullOrWhiteSpace(row[column].ToString()))
                    {
                        card.Cards[i] = getCardId(long.Parse(row[column].ToString()), nType);
                    }
                }
            }
            return card;
        }


        /// <summary>
        /// Compares the device's reported card with the one last sent, using Equals.
        /// </summary>
        public bool doUpdate(NCARD card)//解析
        {
            return localCard.Equals(card);
        }
    }
}
