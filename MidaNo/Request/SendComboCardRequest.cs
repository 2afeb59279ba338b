/*
 * Sends a three-in-one combination record (Combo_Info) for one person id to the device. When
 * deleted is false, it joins ACCESSPRI, ACCESS_DEV and ids for this controller and id, and reads
 * the combination type and owner. It then fills the finger and IC ids that the type requires, sets
 * five tunnel flags and sends the record. When deleted is true, it sends the record with any
 * tunnel bytes the caller placed in tunnel. doUpdate compares a read-back record with combo.
 */
using SysaniaCommon;
using System;
using System.Data;
using System.Linq;

namespace MidaNo.Request
{
    /// <summary>
    /// 下发三合一通道
    /// </summary>
    public class SendComboCardRequest : AccessDeviceRequestBase
    {
        /// <summary>
        /// Set by the caller before sending. It switches SendRequest from the database path to
        /// sending the record as already built.
        /// </summary>
        public bool deleted;
        private long id;
        /// <summary>
        /// Optional tunnel bytes for the deleted path; they are copied only when the array is
        /// exactly five long.
        /// </summary>
        public byte[] tunnel;
        public Combo_Info combo;
        public SendComboCardRequest(DeviceBase device,long id) : base(device)
        {
            this.id = id;
            combo = new Combo_Info();
            combo.id = id;
            // The five tunnel entries start at zero, so a deleted send with no tunnel array leaves
            // all five at zero.
            combo.tunnel = new byte[5];
        }

        public override string RequestName
        {
            get
            {
                return string.Format("设置三合一组合信息：{0}", id);
            }
        }

        public override int SendRequest(byte[] buffer)
        {
            
            
            if(!deleted)
            {
        // Only ACCESSPRI rows of id type 1 are matched, joined to ids on the same id and type.
        System.Data.DataTable dths = localDataBase.localRequestDataTable(string.Format("SELECT * from ACCESSPRI join ACCESS_DEV on ACCESS_DEV.di=ACCESSPRI.di join ids on ACCESSPRI.ID=ids.ID and ACCESSPRI.IDTYPE=ids.BFINGER  where ACCESSPRI.di={0} and ACCESSPRI.id={1} and idtype=1", controller.di, id), null);
                if(dths!=null&&dths.Rows.Count>0)
                {
                    int type =int.Parse( dths.Rows[0]["combotype"].ToString());
                    int wi =int.Parse( dths.Rows[0]["wi"].ToString());
                    // Type 0 sends nothing and returns 0.
                    if(type==0)
                    {
                        return 0;
                    }
                    // The stored id is reduced by FingerID before it is used. With F standing for
                    // FingerID, an id of F+25 becomes 25, and type 1 uses that value as the finger
                    // id.
                    combo.id -= SysaniaServerInfo.FingerID;
                    // Type 1 sets only the finger id and type 2 only the IC id. Type 10 sets the
                    // IC id and adds the finger id only if the owner has a finger template. Other
                    // types set neither.
                    switch(type)
                    {
                        case 1: combo.fingerId = combo.id; break;
                        case 2: getIcId(wi); break;
                        case 10: if (hasFingerData(wi)) { combo.fingerId = combo.id; }
                            getIcId(wi);
                            break;
                    }
                    // Each f column becomes a flag: any value above zero gives 1, and zero gives
                    // 0.
                    combo.tunnel[0] = (byte)(byte.Parse(dths.Rows[0]["f1"].ToString()) > 0 ? 1 : 0);
                    combo.tunnel[1] = (byte)(byte.Parse(dths.Rows[0]["f2"].ToString()) > 0 ? 1 : 0);
                    combo.tunnel[2] = (byte)(byte.Parse(dths.Rows[0]["f3"].ToString()) > 0 ? 1 : 0);
                    combo.tunnel[3] = (byte)(byte.Parse(dths.Rows[0]["f4"].ToString()) > 0 ? 1 : 0);
                    combo.tunnel[4] = (byte)(byte.Parse(dths.Rows[0]["f5"].ToString()) > 0 ? 1 : 0);
                    Logger.Debug(combo);
                    return ImportDll.SetComboInfo(buffer, combo);
                }
            }
            else
            {
                if(tunnel!=null&&tunnel.Length==5)
                {
                   combo.tunnel[0] = tunnel[0];
                    combo.tunnel[1] = tunnel[1];
                    combo.tunnel[2] = tunnel[2];
                    combo.tunnel[3] = tunnel[3];
                    combo.tunnel[4] = tunnel[4];
                }
                Logger.Debug(combo);
                return ImportDll.SetComboInfo(buffer, combo);
            }

            // Reached when deleted is false and the join returns no row.
            return 0;
        }
        private bool hasFingerData(int wi)
        {
            // Any fingerData row for the owner counts, whatever its finger or data type.
            System.Data.DataTable dtfinger = localDataBase.localRequestDataTable(string.Format("select * from fingerData where wi={0}", wi), null);
            if (dtfinger != null && dtfinger.Rows.Count > 0)
            {
                return true;
            }
            return false;
        }
        public bool doUpdate(Combo_Info info)
        {
            return info.Equals(combo);
        }

        public  void getIcId(int wi)
        {
            // The IC id is the first ids row of type 2 for the owner. If there is none, icId keeps
            // its previous value.
            System.Data.DataTable dtic = localDataBase.localRequestDataTable(String.Format("select * from ids where wi={0} and bfinger=2", wi), null);
            if (dtic != null && dtic.Rows.Count > 0)
            {
                combo.icId = long.Parse(dtic.Rows[0]["id"].ToString());
            }
        }
    }
}
