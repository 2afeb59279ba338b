/*
 * Requests that push personal access permissions to access devices and confirm the device's
 * replies. AccessPriRequest turns a database row into a CARD_INFO_V4, sends it through
 * ImportDll.SendCards_V4, and handleAccessPRi checks a card echoed by the device against the
 * stored row. Depending on device type, some card numbers are shifted by
 * SysaniaServerInfo.FingerID when sent, and the special flag lets getIdCard undo that shift.
 * Pending changes in t_accesspri are sent in batches and deleted once the device confirms them.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace MidaNo.Request
{
    #region aaa

    public class AccessDeviceRequestBase : ControllerRequestBase
    {
        public AccessDeviceRequestBase(DeviceBase device)
            : base(device)
        {
        }

        /// <summary>
        /// Null when the controller is not an AccessDevice.
        /// </summary>
        public AccessDevice accessDev
        {
            get { return controller as AccessDevice; }
        }
    }

    /// <summary>
    /// Sends and verifies through the inherited AccessPriRequest logic; only the id, idtype and
    /// name differ.
    /// </summary>
    public class InsertAccessPriRequest : AccessPriRequest
    {
        public InsertAccessPriRequest(DeviceBase device, long id, int idtye):
            base(device)
        {
            this.CurrentID = id;
            this.idtype = idtye;
        }

        public override string RequestName
        {
            get { return "插入个人权限"; }
        }
    }

    public class UpdateAccessPriRequest : AccessPriRequest
    {
        public UpdateAccessPriRequest(DeviceBase device, long id, int idtype):
            base(device)
        {
            this.CurrentID = id;
            this.idtype = idtype;
        }
        public override string RequestName
        {
            get { return "更新个人权限"; }
        }
    }

    public class DeleteAccessPriRequest : AccessPriRequest
    {
        public DeleteAccessPriRequest(DeviceBase device, long id, int idytpe)
            : base(device)
        {
            CurrentID = id;
            idtype = idytpe;
        }

        public override string RequestName
        {
            get { return "删除个人权限"; }
        }

        /// <summary>
        /// Reads the pending row, with its deleted flag, from t_accesspri and sends that one card.
        /// It then removes every t_accesspri row with this id for the device, whatever its idtype
        /// and whether or not a row was sent.
        /// </summary>
        public override int SendRequest(byte[] buffer)
        {
            var rows = localDataBase.localRequestDataTable(string.Format("select *  from t_accessPRi where di={0} and id={1} and idtype={2} ", controller.di, CurrentID,idtype));
            if (rows != null && rows.Rows.Count > 0)
            {
                CARD_INFO_V4 info = getCardFromTempDatabase(rows.Rows[0], true);
                sendBackLength = ImportDll.SendCards_V4(buffer, 1, ref info);
            }

            var r = localDataBase.localRequestOk(string.Format("delete from  t_accesspri where di={0} and id={1}", controller.di, CurrentID));

            return sendBackLength;
        }

        /// <summary>
        /// The device's reply counts as confirmed only when it reports the card as deleted (Deleted
        /// == 1).
        /// </summary>
        public override bool handleAccessPRi(CARD_INFO_V4 info)
        {
            if (info.Deleted != 1)
            {
                return false;
            }

            return true;
        }
    }

    public abstract class AccessPriRequest : AccessDeviceRequestBase
    {
        public AccessPriRequest(DeviceBase device):
            base(device)
        {
            NeedAnswerRequest = true;
        }

        protected long CurrentID
        {
            get;
            set;
        }

        protected int idtype
        {
            get;
            set;
        }

        /// <summary>
        /// Set to true whenever getCardFromDatabase shifts a card number by FingerID. Nothing in
        /// these classes resets it to false, so it stays set for the rest of the request's life.
        /// </summary>
        protected bool special
        {
            get;
            private set;
        }

        /// <summary>
        /// Sends the single accessPRi row matching device, id and idtype. With no matching row,
        /// nothing is sent and sendBackLength is returned as it stands.
        /// </summary>
        public override int SendRequest(byte[] buffer)
        {
            var rows = localDataBase.localRequestDataTable(string.Format("select *  from accessPRi where di={0} and id={1} and idtype={2} ", controller.di, CurrentID,idtype));
            if (rows != null && rows.Rows.Count > 0)
            {
                CARD_INFO_V4 info = getCardFromDatabase(rows.Rows[0], true);
                sendBackLength = ImportDll.SendCards_V4(buffer, 1, ref info);

                SysaniaCommon.Logger.Debug(string.Format("{0}_{1}_{2}_{3}_{4}", info.Right1, info.Right2, info.Right3, info.Right4, info.Right5));
            }
            return sendBackLength;
        }

        /// <summary>
        /// Like getCardFromDatabase, but also carries the deleted flag kept in the pending table.
        /// combotype must parse as a byte, or byte.Parse throws.
        /// </summary>
        protected CARD_INFO_V4 getCardFromTempDatabase(System.Data.DataRow row, bool request = false)
        {
            var info = getCardFromDatabase(row, request);
            info.Deleted = byte.Parse(row["deleted"].ToString());
            byte.Parse(row["combotype"].ToString());

            return info;
        }

        /// <summary>
        /// With request = true, a card-type row on a 4G device also queues a SendComboCardRequest
        /// for the same (unshifted) card number.
        /// </summary>
        protected CARD_INFO_V4 getCardFromDatabase(System.Data.DataRow row, bool request = false)
        {
            CARD_INFO_V4 info = new CARD_INFO_V4();
            if (row != null)
            {
                info.CardNum = long.Parse(row["id"].ToString());
                byte type = 0;
                byte.TryParse(row["idtype"].ToString(), out type);
                // On a non-4G device an id-card row is sent shifted. For example, id N goes out as
                // N + FingerID.
                if (type == (byte)AccessPerType.身份证 && !(accessDev is FourGAccessDevice))
                {
                    info.CardNum += SysaniaServerInfo.FingerID;
                    special = true;
                }
                if (type == (byte)AccessPerType.卡号 && accessDev is FourGAccessDevice)
                {
                    if (request)
                    {
                        (accessDev as FourGAccessDevice).InsertRequest(new SendComboCardRequest(accessDev, info.CardNum));
                    }
                    // On a 4G device, a card-type id above FingerID is shifted down by FingerID
                    // before sending.
                    if (info.CardNum > SysaniaServerInfo.FingerID)
                    {
                        info.CardNum -= SysaniaServerInfo.FingerID;
                        special = true;
                    }
                }
                info.Password = row["psw"].ToString();
                // ut holds decimal digits laid out as year, month, day, hour. For example,
                // 1234567890 splits into Year 1234, Month 56, Day 78, Hour 90. The value must fit
                // in an int and each part must fit its field, or Parse throws.
                int time = int.Parse(row["ut"].ToString());
                info.Year = ushort.Parse((time / 1000000).ToString());
                info.Month = byte.Parse(((time % 1000000) / 10000).ToString());
                info.Day = byte.Parse(((time % 10000) / 100).ToString());
                info.Hour = byte.Parse((time % 100).ToString());
                // An empty ti column leaves WorkTime at its default.
                if (!string.IsNullOrEmpty(row["ti"].ToString()))
                {
                    info.WorkTime = byte.Parse(row["ti"].ToString());
                }
                info.Right1 = byte.Parse(row["rt1"].ToString());
                info.Right2 = byte.Parse(row["rt2"].ToString());
                info.Right3 = byte.Parse(row["rt3"].ToString());
                info.Right4 = byte.Parse(row["rt4"].ToString());
                info.Right5 = byte.Parse(row["rt5"].ToString());
                info.Losted = byte.Parse(row["lst"].ToString());
                // CenterConfirm "1" always sets CenterVerify; on non-4G devices it also forces
                // Losted to 1.
                if (row["CenterConfirm"].ToString()=="1")
                {
                    if (!(accessDev is FourGAccessDevice))
                    {
                       info.Losted = 1;
                    }
                   
                    info.CenterVerify = 1;
                }
            }
            return info;
        }

        /// <summary>
        /// Reverses the shift applied in getCardFromDatabase to rebuild the stored id from a card
        /// the device returned. For example, a non-4G id-card row N sent as N + FingerID comes back
        /// as N + FingerID and maps to N.
        /// </summary>
        protected long getIdCard(CARD_INFO_V4 info)
        {
            if (accessDev is FourGAccessDevice)
            {
                if (!special)
                {
                    return info.CardNum;
                }
                return info.CardNum + SysaniaServerInfo.FingerID;
            }
            else
            {
                if (!special)
                {
                    return info.CardNum;
                }
                return info.CardNum - SysaniaServerInfo.FingerID;
            }
        }

        /// <summary>
        /// Rebuilds the stored card with request = false, so verifying never queues a combo
        /// request. It then compares it with the device's copy using CARD_INFO_V4.Equals. 4G
        /// devices also need matching CenterVerify. Returns false when no row exists.
        /// </summary>
        public virtual bool handleAccessPRi(CARD_INFO_V4 info)
        {
            bool result = false;
            var dt = localDataBase.localRequestDataTable(string.Format("select *  from accessPRi  where di={0} and id={1} and idtype={2}", accessDev.di, getIdCard(info),idtype));
            if (dt != null && dt.Rows.Count > 0)
            {
                CARD_INFO_V4 info2 = getCardFromDatabase(dt.Rows[0],false);
                if (info.Equals(info2))
                {
                    result = true;
                }

                if (result)
                {
                    if (accessDev is FourGAccessDevice)
                    {
                        result = info2.CenterVerify == info.CenterVerify;
                    }
                }
            }
            return result;
        }
    }

    public class SendAccessPriRequest : AccessPriRequest
    {
        /// <summary>
        /// The batch size is decided on each send: one card for 4G devices, 32 for others.
        /// </summary>
        private int MaxSend = 1;
        public SendAccessPriRequest(DeviceBase device):
            base(device)
        { }

        public override string RequestName
        {
            get { return "下发个人权限"; }
        }

        public override int SendRequest(byte[] buffer)
        {
            if (accessDev is FourGAccessDevice)
            {
                MaxSend = 1;
            }
            else
            {
                MaxSend = 32;
            }

            var rows = localDataBase.localRequestDataTable(string.Format("select *  from t_accesspri where di={0}  ", controller.di));
            if (rows != null && rows.Rows.Count > 0)
            {
                List<CARD_INFO_V4> infos = new List<CARD_INFO_V4>();
              
               
                int i = 0;
                // Takes at most MaxSend pending rows in table order. For example, 70 pending rows
                // on a non-4G device send 32 now and queue another request.
                for (; i < rows.Rows.Count && i < MaxSend; i++)
                {
                    var info = getCardFromTempDatabase(rows.Rows[i], true);
                    infos.Add(info);
                }
                if (i > 0)
                {
                    sendBackLength = ImportDll.SendCards_V4(buffer, i, infos.ToArray());
                }
                // The follow-up request re-reads t_accesspri when it runs. Rows are deleted only
                // after the device confirms them, so unconfirmed rows are picked up again.
                if (rows.Rows.Count > MaxSend)
                {

                    controller.InsertRequest(new SendAccessPriRequest(controller));
                  
                }
            }


            return sendBackLength;
        }

        /// <summary>
        /// Looks up the pending row by the card number as reported, or by its shifted form for the
        /// idtype that getCardFromDatabase shifts on this device type. The row is deleted from
        /// t_accesspri only when the stored and returned cards match, including Deleted.
        /// </summary>
        public override bool handleAccessPRi(CARD_INFO_V4 info)
        {
            bool r = false;
            if (accessDev is FourGAccessDevice)
            {

                //上传时若卡片信息被设定异常 则调转到指纹
                var rows = localDataBase.localRequestDataTable(string.Format("select * from t_accesspri where di={0} and (id={1} or (idtype=1 and id={2}) ) ", controller.di, info.CardNum, info.CardNum + SysaniaServerInfo.FingerID));
                if (rows != null && rows.Rows.Count > 0)
                {
                    CARD_INFO_V4 info2 = getCardFromTempDatabase(rows.Rows[0], false);
                    if (info2.Equals(info) && info.Deleted == info2.Deleted)
                    {
                        r = true;

                        if (r)
                        {
                            if (accessDev is FourGAccessDevice)
                            {
                                r = info2.CenterVerify == info.CenterVerify;
                            }
                        }

                        if (r)
                        {
                            localDataBase.localRequestDataTable(string.Format("delete from t_accessPRi where di={0} and (id={1} or (idtype=1 and id={2}) ) ", controller.di, info.CardNum, info.CardNum + SysaniaServerInfo.FingerID));
                        }
                    }
                }
            }
            else
            {
                //上传时若卡片信息被设定异常 则调转到指纹
                var rows2 = localDataBase.localRequestDataTable(string.Format("select * from t_accesspri where di={0} and (id={1} or (idtype=2 and id={2}) ) ", controller.di, info.CardNum, info.CardNum - SysaniaServerInfo.FingerID));
                if (rows2 != null && rows2.Rows.Count > 0)
                {
                    CARD_INFO_V4 info2 = getCardFromTempDatabase(rows2.Rows[0], false);
                    if (info2.Equals(info) && info.Deleted == info2.Deleted)
                    {
                        r = true;
                        if (r)
                        {
                            if (accessDev is FourGAccessDevice)
                            {
                                r = info2.CenterVerify == info.CenterVerify;
                            }
                        }

                        if (r)
                        {
                            localDataBase.localRequestDataTable(string.Format("delete from t_accessPRi where di={0} and (id={1} or (idtype=2 and id={2}) ) ", controller.di, info.CardNum, info.CardNum - SysaniaServerInfo.FingerID));
                        }
                    }
                }
            }
            return r;
        }
    }

    /// <summary>
    /// Closes an outstanding controller request. The device sends no reply to wait for.
    /// </summary>
    public class AccessRequestFinishedRequest : AccessDeviceRequestBase
    {
        public AccessRequestFinishedRequest(DeviceBase device)
            : base(device)
        {
            NeedAnswerRequest = false;
        }

        public override string RequestName
        {
            get { return "联网控制器请求结束"; }
        }

        public override int SendRequest(byte[] buffer)
        {
            // Acts only when the device has a request row whose ack is above 200.
            var rows = localDataBase.localRequestDataTable(string.Format("select * from access_request where di={0} and ack>200", controller.di));
            if (rows != null && rows.Rows.Count > 0)
            {
                byte result = 0;
                // Resets ack to 0 on all of this device's request rows; result is still 0 at this
                // point and is reused next to parse ri.
                var rr = localDataBase.localRequestOk(string.Format("update Access_request set ack={1} where di={0}", controller.di, result));


                // The request kind is taken from the first row's ri column. A non-numeric value
                // leaves result at 0.
                byte.TryParse(rows.Rows[0]["ri"].ToString(), out result);
                AccessRequestType type = (AccessRequestType)result;

                // Copy, download and read-back requests also reset the device's fingerrequest ack
                // to 0.
                if (type == AccessRequestType.CopyData || type == AccessRequestType.DownLoadData || type == AccessRequestType.ReadingBack)
                {
                    rr = localDataBase.localRequestOk(string.Format("update fingerrequest set ack={1} where di={0}", controller.di, 0));
                }

            }

            return sendBackLength;
        }
    }
    #endregion
}
