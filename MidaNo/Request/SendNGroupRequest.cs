/*
 * Sends an arbitrary multi-person group (NGROUP) to the device. Groups are numbered from 1, and
 * the number is stored 0-based in sid. SendRequest reads the matching NGROUP row and collects up
 * to fifteen distinct positive ids from columns C1 to C15, adjusting card-type ids with getCardId.
 * It then hands the struct to the native call. A deleted request sends the struct with only sid
 * and a fresh fifteen-entry Cards array.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using SysaniaCommon;

namespace MidaNo.Request
{
    /// <summary>
    /// 设置任意组合信息
    /// </summary>
    public class SendNGroupRequest : AccessDeviceRequestBase
    {
        /// <summary>
        /// Id type of the last row read; a value of 1 triggers the FingerID adjustment in
        /// getCardId.
        /// </summary>
        byte nType = 0;
        NGROUP combo;
        public SendNGroupRequest(DeviceBase device,byte id) : base(device) { combo = new NGROUP();combo.sid =(byte) (id-1);combo.Cards = new long[15]; }
        public bool deleted { get; set; }
        public override string RequestName
        {
            get
            {
                return string.Format("设置任意组合信息：{0}",combo.sid+1);
            }
        }


        /// <summary>
        /// Only type 1 ids above FingerID are changed: FingerID is subtracted when send is true and
        /// added back when it is false. With F standing for FingerID, F+25 is sent as 25, while 25
        /// itself is left unchanged.
        /// </summary>
        private long getCardId(long id, byte ntype, bool send = true)
        {

            if (ntype == 1)
            {
                if (id > SysaniaServerInfo.FingerID)
                {
                    if (send)
                        id -= SysaniaServerInfo.FingerID;
                    else
                        id += SysaniaServerInfo.FingerID;
                }
            }

            return id;
        }

        public override int SendRequest(byte[] buffer)
        {
            if (deleted)
            {
                return ImportDll.SetNGroup(buffer, combo);
            }
            int result = 0;
            DataTable dtCamera = localDataBase.localRequestDataTable(string.Format("select * from  NGROUP where di={0} and gid={1}", accessDev.di, combo.sid+1), null);
            if (dtCamera != null && dtCamera.Rows.Count > 0)
            {
                nType = byte.Parse(dtCamera.Rows[0]["IDTYPE"].ToString());
                // NCount comes from the cardscount column and is separate from CardsCount, which
                // counts the ids actually collected.
                combo.NCount = byte.Parse(dtCamera.Rows[0]["cardscount"].ToString()); combo.TunnelEnable = ushort.Parse(dtCamera.Rows[0]["TunnelEnable"].ToString());
                if(dtCamera.Rows[0]["WorkTime"]!=null&&!string.IsNullOrEmpty(dtCamera.Rows[0]["WorkTime"].ToString()))
                {
                    combo.WorkTime=byte.Parse(dtCamera.Rows[0]["WorkTime"].ToString());
                }
                List<long> cardsid = new List<long>();
                for (int i = 0; i < 15; ++i)
                {
                    string keyName = string.Format("C{0}", i + 1);
                    // Missing or blank columns are skipped.
                    if (dtCamera.Rows[0][keyName] != null && !string.IsNullOrWhiteSpace(dtCamera.Rows[0][keyName].ToString()))
                    {
                        long value = getCardId(long.Parse(dtCamera.Rows[0][keyName].ToString()),nType);
                        // Zero, negative and repeated ids are dropped, so the kept ids stay in
                        // first-seen order with no gaps. For example, C1=5, C2 blank, C3=5 and
                        // C4=9 give Cards 5, 9 and CardsCount 2.
                        if (value > 0 && !cardsid.Contains(value))
                        {
                            cardsid.Add(value);
                        }
                    }
                }
                combo.CardsCount =(byte) cardsid.Count;
                for (int k = 0; k<cardsid.Count; ++k)
                {
                    combo.Cards[k] = cardsid[k];
                }
                result = ImportDll.SetNGroup(buffer, combo);
            }
            return result;
        }
        public bool doUpdate(NGROUP info)
        {
            return info.Equals(combo);
        }
    }
}
