/*
 * Packet handlers for access-control devices that build their replies in the received buffer and
 * set sendBackLength. AccessPackage.handleRequest sends the next queued request, and the
 * card-privilege and card-password handlers call it after applying a reply. Fingerprint templates
 * move in 128-byte segments. GetFingerDataPackage collects uploaded segments into the device's
 * fingerData buffer and stores the finished template in the fingerdata table, while
 * SendFingerDataPackage serves segments from that buffer or from the table. Native ImportDll calls
 * fill unmanaged blocks that are copied into structs and then freed.
 */
using SysaniaCommon;
using ZenteRia.Model.Event;
using MidaNo.Request;
using MidaNo.RequestFactory.PackageRequestFactory;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Data;

///门禁包的基类

namespace MidaNo.Package
{
    public abstract class AccessPackage : PackageBase
    {
        public AccessPackage(byte[] buffer) : base(buffer) { }

        /// <summary>
        /// FourGAccessDevice handles the raw buffer itself, while other devices take their next
        /// request from getRequest and write it into the buffer. With no request, sendBackLength is
        /// left unchanged.
        /// </summary>
        protected void handleRequest()
        {
            FourGAccessDevice device = currentDevice as FourGAccessDevice;
            if (device != null)
            {
                sendBackLength = device.handleFourGRequest(buffer);
            }
            else
            {
                ControllerRequestBase request = currentDevice.getRequest();
                if (request != null)
                {
                    Logger.Debug(string.Format("{0}:---处理请求：{1}", currentDevice.deviceName, request));
                    sendBackLength = request.SendRequest(buffer);
                }
            }
        }
        protected AccessDevice accessDevice
        {
            get
            {
                return currentDevice as AccessDevice;
            }
        }
    }

    /// <summary>
    /// With a pending AccessPriRequest, the records read from the device are checked against it;
    /// without one, they are stored as read-back data.
    /// </summary>
    public class AccessPriPackage:AccessPackage
    {
        public AccessPriPackage(byte[] buffer) : base(buffer) { }
        protected override void handlePackage()
        {
            List<CARD_INFO_V4> cardList = new List<CARD_INFO_V4>();
            if (getCards(cardList) > 0)
            {
                AccessPriRequest request = currentDevice.getCurrentRequest(false) as AccessPriRequest;
                if (request != null)
                {
                    bool ret = false;
                    CARD_INFO_V4 temp=new CARD_INFO_V4();
                    foreach (CARD_INFO_V4 card in cardList)
                    {
                        temp = card;
                        // Cards are checked in order and the loop stops at the first failure. temp
                        // therefore holds the failing card, or the last card when all pass, and
                        // its number goes into the event.
                        ret = request.handleAccessPRi(card);
                        if (!ret)
                        {
                            break;
                        }
                    }
                    if (ret)
                    {
                        generateEvent(GenerateEventType.AccessPriOK, -1,temp.CardNum);
                    }
                    else
                    {
                        generateEvent(GenerateEventType.AccessPriFaild, -1,temp.CardNum);
                    }
                    // The next queued request is sent whatever the outcome.
                    handleRequest();
                }
                else
                {
                    readingBackAccessPri(cardList);
                }
            }
        }
        private void readingBackAccessPri(List<CARD_INFO_V4> cardList) {
            foreach (CARD_INFO_V4 card in cardList) {
                // Only records not flagged as deleted are stored; each is marked with setDelete
                // before its insert statement is built.
                if (card.Deleted == 0) {
                    card.setDelete();
                    localDataBase.localRequestOk(
                       card.TempinfoToInsertIntoDatabase(currentDevice.di), null);
                }
            }
        }
        protected int getCards(List<CARD_INFO_V4> cards)
        {
            int cardSize = Marshal.SizeOf(typeof(CARD_INFO_V4));
            int ret = 0;
            // Room for 88 records is allocated. The native parser returns how many records it
            // wrote, and that many are copied out at cardSize strides before the block is freed.
            IntPtr ptrCard = Marshal.AllocHGlobal(cardSize * 88);
            cards.Clear();
            ret = ImportDll.GetCards_V4(buffer, this.packageOldLength, ptrCard);
            for (int i = 0; i < ret; i++)
            {
                CARD_INFO_V4 temp = (CARD_INFO_V4)Marshal.PtrToStructure(new IntPtr(ptrCard.ToInt64() + i * cardSize), typeof(CARD_INFO_V4));
                cards.Add(temp);
            }
            Marshal.FreeHGlobal(ptrCard);
            return ret;
        }
    }

    /// <summary>
    /// 指纹联机包
    /// </summary>
    public class FingerLinkPackage : AccessPackage
    {
        public FingerLinkPackage(byte[] buffer) : base(buffer) { }
        protected override void handlePackage()
        {
            handleFingerRequest();
        }
        protected void handleFingerRequest()
        {
            int fingerTunnel = ImportDll.GetFingerControl(buffer);
            // The door table is indexed by the finger tunnel plus 5, matching the minus 5 used for
            // the ti columns. With no door or no pending FingerRequest, the reply stays empty.
            if (accessDevice.getDoorNum(fingerTunnel + 5) != 0)
            {
                FingerRequest request = accessDevice.getFingerRequest(fingerTunnel);
                if (request != null)
                {
                    sendBackLength = request.SendRequest(buffer);
                }
            }
        }
    }

    public abstract class FingerPackage : AccessPackage
    {
        public FingerPackage(byte[] buffer) : base(buffer) { }
        protected FINGER_DATA getFingerData()
        {
            // The block is sized for one FINGER_DATA and freed after the copy, so the returned
            // struct is the only remaining copy.
            IntPtr ptrFinger = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(FINGER_DATA)));
            ImportDll.GetFingerData(buffer, ptrFinger);
            FINGER_DATA toRet = (FINGER_DATA)Marshal.PtrToStructure(ptrFinger, typeof(FINGER_DATA));
            Marshal.FreeHGlobal(ptrFinger);
            return toRet;
        }
    }

    public class GetFingerDataPackage :FingerPackage 
    {
        public GetFingerDataPackage(byte[] buffer) : base(buffer) { }
        protected override void handlePackage()
        {
            FINGER_DATA finger = getFingerData();
            Logger.Debug("=======================上传" + finger.Segment + "=====================");
            int maxSegment = finger.getMaxSegment();
            int realSegment = finger.getRealSegment();
            // A packet with tunnel below 1, or a segment index outside 0..maxSegment, is ignored.
            if (finger.tunnel < 1 || realSegment < 0 || realSegment > maxSegment) { return; }
            AccessDevice accessDevice = currentDevice as AccessDevice;
            if (accessDevice != null)
            {
                if (realSegment == 0)
                {//第一段
                    // Segment 0 starts a new buffer sized for all segments, e.g. maxSegment 3
                    // gives 512 bytes. Later segments land at their index times 128, so segment 2
                    // starts at offset 256.
                    accessDevice.fingerData = new byte[(maxSegment + 1) * 128];
                }
                // A later segment with no buffer started is dropped, as is a template that would
                // overrun the buffer.
                if (accessDevice.fingerData == null) { return; }
                if (finger.Template == null || (long)realSegment * 128 + finger.Template.Length > accessDevice.fingerData.Length) { return; }
                finger.Template.CopyTo(accessDevice.fingerData, realSegment * 128);
                Logger.Debug((BitConverter.ToString(finger.Template).Replace('-', ' ')));
                // Once the last segment arrives, the buffer is saved for the person and finger of
                // the pending request with ci 1, matched by tunnel and device.
                if (finger.isFinished())
                {
                    DataTable fingerRequestList = localDataBase.localRequestDataTable(string.Format(
                        "select * from t_fingerRequest where ack=254 and ci={2} and ti={0} and di={1}", finger.tunnel, currentDevice.di,
                        (byte)1)
                        );
                    if (fingerRequestList != null && fingerRequestList.Rows.Count > 0)
                    {
                        int owner = int.Parse(fingerRequestList.Rows[0]["wi"].ToString());
                        int ri = int.Parse(fingerRequestList.Rows[0]["ri"].ToString());
                        byte fi = byte.Parse(fingerRequestList.Rows[0]["fi"].ToString());
                        Logger.Debug(string.Format("{0}：上传指纹请求， 人员：{1}，手指：{2},通道：{3},请求序列：{4}", currentDevice.deviceName, owner, fi, finger.tunnel, ri));
                        ///请求成功，下发给电脑
                        DataTable fingerData = localDataBase.localRequestDataTable(string.Format(
                            "select * from fingerdata where wi={0} and fi={1}", owner, fi
                            ));
                        Dictionary<string, object> parameters = new Dictionary<string, object>();
                        int dataType = accessDevice.getFingerDataType(finger.tunnel);
                        parameters.Add("data", accessDevice.fingerData);
                        // An existing template for this person and finger is overwritten;
                        // otherwise a row is inserted. The bytes travel as the @data parameter,
                        // and the data type comes from the tunnel.
                        if (fingerData != null && fingerData.Rows.Count > 0)
                        {
                            if (localDataBase.localRequestOk(string.Format(
                                                            "update fingerdata set fd=@data ,datatype={2} where wi={0} and fi={1}"
                                                            , owner, fi,dataType), parameters))
                            {
                                Logger.Debug("更新指纹成功");
                            }
                            else
                            {
                                Logger.Debug("更新指纹失败");
                            }
                        }
                        else
                        {
                            if (localDataBase.localRequestOk(string.Format(
                                "insert into fingerdata(wi,fi,fd,datatype) values({0},{1},@data,{2})", owner, fi,dataType), parameters))
                            {
                                Logger.Debug("新增指纹成功");
                            }
                            else
                            {

                                Logger.Debug("新增指纹失败");
                            }
                        }
                        // A download request for the same person and finger is queued after the
                        // write, whether or not the write succeeded.
                        handleRequestAction(new DownloadFingerRequestFactory(owner, fi));
                    }
                    else
                    {
                        ///请求失败,下发
                        Logger.Debug(string.Format(
                            "{0}：上传指纹请求, 通道：{1}", currentDevice.deviceName, finger.tunnel));
                    }
                }
            }
        }
    }
    public class SendFingerDataPackage : FingerPackage
    {
        public SendFingerDataPackage(byte[] buffer) : base(buffer) {}
        protected override void handlePackage()
        {
            FINGER_DATA finger = getFingerData();
            Logger.Debug("=======================下发" + finger.Segment + "=====================");
            int maxSegment = finger.getMaxSegment();
            int realSegment = finger.getRealSegment();
            if (finger.tunnel < 1 || realSegment < 0 || realSegment > maxSegment) { return; }
            // Segments are served only while the packet's newFinger flag matches the device's.
            if (finger.newFinger() != accessDevice.newFinger)
            {//新旧指纹包对不上返回
                return;
            }
            // The cached buffer is used only when its length exactly fits this packet's segment
            // count; otherwise the template is read from the database.
            if (accessDevice.fingerData != null && accessDevice.fingerData.Length == (maxSegment + 1) * 128)
            {//有保存
                finger.Template = new byte[128];
                Array.Copy(accessDevice.fingerData, realSegment * 128, finger.Template, 0, 128);
                sendBackLength = ImportDll.SendFingerData(buffer, ref finger);
                Logger.Debug((BitConverter.ToString(finger.Template).Replace('-', ' ')));
            }
            else
            {//没保存
                DataTable fingerRequestList = localDataBase.localRequestDataTable(string.Format(
                    "select * from t_fingerRequest where ack=254 and ci={2} and ti={0} and di={1}", finger.tunnel, currentDevice.di,
                    (byte)5)
                    );
                if (fingerRequestList != null && fingerRequestList.Rows.Count > 0)
                {
                    int owner = int.Parse(fingerRequestList.Rows[0]["wi"].ToString());
                    int ri = int.Parse(fingerRequestList.Rows[0]["ri"].ToString());
                    byte fi = byte.Parse(fingerRequestList.Rows[0]["fi"].ToString());
                    // The stored template is used only for the pending ci 5 request, and only when
                    // its person matches the packet's owner. A mismatch, a missing row or a
                    // template too short for this segment sends nothing.
                    if (owner == finger.Owner)
                    {
                        DataTable fingerData = localDataBase.localRequestDataTable(string.Format(
                            "select * from fingerdata where wi={0} and fi={1}", owner, fi
                            ));
                        if (fingerData != null && fingerData.Rows.Count > 0)
                        {
                            if (!string.IsNullOrEmpty(fingerData.Rows[0]["fd"].ToString()))
                            {
                                byte[] data = (byte[])fingerData.Rows[0]["fd"];
                                if ((long)realSegment * 128 + 128 > data.Length) { return; }
                                finger.Template = new byte[128];
                                Array.Copy(data, realSegment * 128, finger.Template, 0, 128);
                                Logger.Debug((BitConverter.ToString(finger.Template).Replace('-', ' ')));
                                sendBackLength = ImportDll.SendFingerData(buffer, ref finger);
                            }
                        }
                    }
                }
            }
        }
    }

    public class CardPasswordPackage:PasswordPackage
    {
        public CardPasswordPackage(byte[] buffer) : base(buffer) { }
        protected override void handlePackage()
        {
            List<string> passwordList = getPsw();
            // Only a list of exactly 10 passwords is handled; any other count leaves the packet
            // without a reply.
            if (passwordList.Count == 10)
            {
                UpdateCardPasswordRequest request = currentDevice.getCurrentRequest(false) as UpdateCardPasswordRequest;
                if ((request != null))
                {
                    // On a failed update, the device's list is still saved through
                    // readbackPassword before the failure event is raised; with no pending
                    // request, the list is only saved.
                    if (request.doUpdateCardPassword(passwordList))
                    {
                        generateEvent(GenerateEventType.UpdateCardPassworkdOK, -1);
                    }
                    else
                    {
                        readbackPassword(passwordList, 0);
                        generateEvent(GenerateEventType.UpdateCardPassworkdFaild, -1);
                    }
                    // The next queued request is sent after either outcome.
                    handleRequest();
                }
                else
                {
                    readbackPassword(passwordList, 0);
                }
            }
        }
    }



}
