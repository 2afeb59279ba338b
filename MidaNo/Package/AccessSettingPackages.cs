/*
 * Handles controller replies to settings pushed to access devices. Most handlers parse the buffer
 * through ImportDll into a struct or list. When the parse returns a positive count, they take the
 * device's current request and check it against the parsed data with doUpdate. They then raise the
 * matching success or failure event and call handleRequest. Password and tunnel packages with no
 * matching request instead read the reported values back into local storage. The LED and firmware
 * packages only name the events their base class raises.
 */
using SysaniaCommon;
using ZenteRia.Model.Event;
using MidaNo.Request;
using MidaNo.RequestFactory.PackageRequestFactory;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace MidaNo.Package
{
    /// <summary>
    /// getNCard and generateSepcailEvent are virtual, so a subclass may change the parse or the
    /// events raised.
    /// </summary>
    public  class ComboSepcialPackage :AccessPackage 
    {
        public ComboSepcialPackage(byte[] buffer) : base(buffer) { }
        /// <summary>
        /// A count of 0 or less ignores the package: no event is raised and handleRequest is not
        /// called. A pending request of another type gives a null cast, which skips the event but
        /// still runs handleRequest.
        /// </summary>
        protected override void handlePackage()
        {
            ACCESSSEPCIAL card = new ACCESSSEPCIAL();
            if (getNCard(ref card) > 0)
            {
                SendSepcialReques request = currentDevice.getCurrentRequest(false) as SendSepcialReques;
                if (request != null)
                {
                    generateSepcailEvent(request.doUpdate(card));
                }
                handleRequest();
            }
        }
        protected virtual void generateSepcailEvent(bool success)
        {
            if (success)
            {
                generateEvent(GenerateEventType.ComboSepcialSuccess, -1);
            }
            else
            {
                generateEvent(GenerateEventType.ComboSepcialFaild, -1);
            }
        }
        protected virtual int getNCard(ref ACCESSSEPCIAL card)
        {
            return ImportDll.GetSepcailOp(buffer, 7, ref card);
        }
    }
    /// <summary>
    /// Same flow as the special-operation package, for N-group data. doUpdate's result picks
    /// NGroupSuccess or NGroupFaild.
    /// </summary>
    public class NGroupPackage :AccessPackage 
    {
        public NGroupPackage(byte[] buffer) : base(buffer) { }
        protected override void handlePackage()
        {
            NGROUP card = new NGROUP();
            if (getNCard(ref card) > 0)
            {
                SendNGroupRequest request = currentDevice.getCurrentRequest(false) as SendNGroupRequest;
                if (request != null)
                {
                    if (request.doUpdate(card))
                    {
                        generateEvent(GenerateEventType.NGroupSuccess, -1);
                    }
                    else
                    {
                        generateEvent(GenerateEventType.NGroupFaild, -1);
                    }
                }
                handleRequest();
            }
        }
        protected int getNCard(ref NGROUP card)
        {
            return ImportDll.GetNGroup(buffer, ref card);
        }
    }
    /// <summary>
    /// Same flow, for one combo card. Both events also carry request.combo.id, so listeners can
    /// tell which combo the result belongs to.
    /// </summary>
    public class ComboCardPackage :AccessPackage 
    {
        public ComboCardPackage(byte[] buffer) : base(buffer) { }
        protected override void handlePackage()
        {
            Combo_Info card = new Combo_Info();
            if (getNCard(ref card) > 0)
            {
                SendComboCardRequest request = currentDevice.getCurrentRequest(false) as SendComboCardRequest;
                if (request != null)
                {
                    if (request.doUpdate(card))
                    {
                        generateEvent(GenerateEventType.ComboSendSuccess, -1, request.combo.id);
                    }
                    else
                    {
                        generateEvent(GenerateEventType.ComboSendFaild, -1, request.combo.id);
                    }
                }
                handleRequest();
            }
        }
        protected int getNCard(ref Combo_Info card)
        {
            return ImportDll.GetComboInfo(buffer, ref card);
        }
    }
    /// <summary>
    /// Same flow, for a combo group record. doUpdate's result picks AccessGroupSuccess or
    /// AccessGroupFaild.
    /// </summary>
    public class Access_GroupPackage : AccessPackage 
    {
        public Access_GroupPackage(byte[] buffer) : base(buffer) { }
        protected override void handlePackage()
        {
            COMBO_GROUP card = new COMBO_GROUP();
            if (getNCard(ref card) > 0)
            {
                SendAccessGroupRequest request = currentDevice.getCurrentRequest(false) as SendAccessGroupRequest;
                if (request != null)
                {
                    if (request.doUpdate(card))
                    {
                        generateEvent(GenerateEventType.AccessGroupSuccess, -1);
                    }
                    else
                    {
                        generateEvent(GenerateEventType.AccessGroupFaild, -1);
                    }
                }
                handleRequest();
            }
        }
        protected int getNCard(ref COMBO_GROUP card)
        {
            return ImportDll.GetComboGroup(buffer, ref card);
        }
    }
    /// <summary>
    /// Handles a password-setting reply: a password type followed by ten password strings read from
    /// the buffer.
    /// </summary>
    public class PasswordSettingPackage : PasswordPackage
    {
        public PasswordSettingPackage(byte[] buffer) : base(buffer) { }
        /// <summary>
        /// Copies the ANSI string at the pointer the DLL returns for slot i into a managed string.
        /// </summary>
        private string getPassword(int i)
        {
            IntPtr ptr2 = ImportDll.GetPassword(buffer, i);
            return Marshal.PtrToStringAnsi(ptr2);
        }
        /// <summary>
        /// Reads slots 0 through 9 in order, so the list always has exactly ten entries.
        /// </summary>
        protected List<string> getNewPsw()
        {
            List<string> passwordList = new List<string>();
            for (int i = 0; i < 10; i++)
            {
                passwordList.Add(getPassword(i));
            }
            return passwordList;
        }
        /// <summary>
        /// A type of 0 or less means no password data, and the whole package is ignored.
        /// </summary>
        protected override void handlePackage()
        {
            int passwordType = ImportDll.GetPasswordType(buffer);
            if (passwordType > 0)
            {
                List<string> passwordList = getNewPsw();
                if (passwordList.Count == 10)
                {
                    UpdatePasswordRequest request = currentDevice.getCurrentRequest(false) as UpdatePasswordRequest;
                    if ((request != null))
                    {
                        // Both outcomes pick their event by tunnel type. A type other than finger,
                        // IC or ID raises no event, but handleRequest still runs.
                        if (request.doUpdatePassword(passwordList, (TunnelType)passwordType))
                        {
                            switch ((TunnelType)passwordType)
                            {
                                case TunnelType.FingerTunnel:
                                    generateEvent(GenerateEventType.UpdateFingerPassworkdOK, -1);
                                    break;
                                case TunnelType.ICTunnel:
                                    generateEvent(GenerateEventType.UpdateICPasswordOK, -1);
                                    break;
                                case TunnelType.IDTunnel:
                                    generateEvent(GenerateEventType.UpdateCardPassworkdOK, -1);
                                    break;
                            }
                        }
                        else
                        {
                            // On failure, the reported passwords are stored through
                            // readbackPassword at index passwordType - 1; for example, type 1 uses
                            // index 0.
                            readbackPassword(passwordList, passwordType - 1);
                            switch ((TunnelType)passwordType)
                            {
                                case TunnelType.FingerTunnel:
                                    generateEvent(GenerateEventType.UpdateFingerPassworkdFaild, -1);
                                    break;
                                case TunnelType.ICTunnel:
                                    generateEvent(GenerateEventType.UpdateICPasswordFaild, -1);
                                    break;
                                case TunnelType.IDTunnel:
                                    generateEvent(GenerateEventType.UpdateCardPassworkdFaild, -1);
                                    break;
                            }
                        }
                        handleRequest();
                    }
                    else {
                        // With no matching request, the reported passwords are only read back;
                        // handleRequest is not called on this path.
                        readbackPassword(passwordList, passwordType - 1);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Handles a tunnel-setting reply: five door bytes plus the tunnel type, applied to the pending
    /// request or written back to the device row.
    /// </summary>
    public class TunnelSettingPackage : TunnelPackage
    {
        public TunnelSettingPackage(byte[] buffer) : base(buffer) { }
        protected override void handlePackage()
        {
            // GetDeviceTunnel fills the five bytes and returns the type; a result of 0 ignores the
            // package.
            byte[] tunnel = new byte[5];
            int tunnelType = ImportDll.GetDeviceTunnel(buffer, tunnel);
            if (tunnelType != 0)
            {
                Logger.Debug(string.Format("设置{0}包", ((TunnelType)tunnelType).GetName()));
                UpdateAccessTunnelRequest request = currentDevice.getCurrentRequest(false) as UpdateAccessTunnelRequest;
                if (request != null)
                {
                    // Events are chosen per tunnel type as in the password package, with JLM
                    // added. Types outside these four raise no event.
                    if (request.doUpdateCardTunnel(tunnel, (TunnelType)tunnelType))
                    {
                        switch ((TunnelType)tunnelType)
                        {
                            case TunnelType.FingerTunnel:
                                generateEvent(GenerateEventType.UpdateFingerTunnelOK, -1);
                                break;
                            case TunnelType.ICTunnel:
                                generateEvent(GenerateEventType.UpdateICTunnelOK, -1);
                                break;
                            case TunnelType.IDTunnel:
                                generateEvent(GenerateEventType.UpdateCardTunnelOK, -1);
                                break;
                            case TunnelType.JLM:
                                generateEvent(GenerateEventType.UpdateJLMTunnelOK, -1);
                                break;
                        }
                    }
                    else
                    {
                        switch ((TunnelType)tunnelType)
                        {
                            case TunnelType.FingerTunnel:
                                generateEvent(GenerateEventType.UpdateFingerTunnelFaild, -1);
                                break;
                            case TunnelType.ICTunnel:
                                generateEvent(GenerateEventType.UpdateICTunnelFaild, -1);
                                break;
                            case TunnelType.IDTunnel:
                                generateEvent(GenerateEventType.UpdateCardTunnelFaild, -1);
                                break;
                            case TunnelType.JLM:
                                generateEvent(GenerateEventType.UpdateJLMTunnelFaild, -1);
                                break;
                        }
                    }

                    // handleRequest runs after either outcome, but only when a matching request
                    // exists.
                    handleRequest();
                }
                else {
                    // Read back into the columns of the reported lane type (r, f, ic or jlm).
                    TunnelType type = (TunnelType)tunnelType;
                    // This branch needs currentDevice to be a FourGAccessDevice, because fourG is
                    // used below without a null check.
                    FourGAccessDevice fourG = currentDevice as FourGAccessDevice;
                    if (type == TunnelType.IDTunnel || type == TunnelType.FingerTunnel)
                    {
                        // For ID and finger tunnels, the doors are updated first. The five bytes
                        // written are then re-read from the device's r1-r5 or f1-f5 fields, not
                        // taken from the raw package.
                        accessDevice.updateDoors(tunnel, type == TunnelType.FingerTunnel);
                        tunnel = type == TunnelType.IDTunnel
                            ? new byte[] { accessDevice.r1, accessDevice.r2, accessDevice.r3, accessDevice.r4, accessDevice.r5 }
                            : new byte[] { accessDevice.f1, accessDevice.f2, accessDevice.f3, accessDevice.f4, accessDevice.f5 };
                    }
                    fourG.updateReader(tunnel, accessDevice.dc, type);
                    // Example: with letter r, bytes 1,2,3,4,5, dc 0 and di 7, this gives "update
                    // access_dev set r1=1,r2=2,r3=3,r4=4,r5=5,dc=0 where di=7". For JLM the fifth
                    // column is omitted, so only four are written.
                    localDataBase.localRequestOk(string.Format(
                        "update access_dev set {0}1={1},{0}2={2},{0}3={3},{0}4={4}{5},dc={6} where di={7}",
                        fourG.getTunnelDBLetter(type), tunnel[0], tunnel[1], tunnel[2], tunnel[3],
                        type == TunnelType.JLM ? "" : string.Format(",{0}5={1}", fourG.getTunnelDBLetter(type), tunnel[4]),
                        accessDevice.dc, currentDevice.di)
                        );
                }
            }
        }
    }

    /// <summary>
    /// 下发卡数包
    /// </summary>
    public class NCardsPackage : AccessPackage
    {
        public NCardsPackage(byte[] buffer) : base(buffer) { }
        /// <summary>
        /// Same flow, for the card-count record. doUpdate's result picks NCardSendSuccess or
        /// NCardSendFaild.
        /// </summary>
        protected override void handlePackage()
        {
            NCARD card = new NCARD();
            if (getNCard(ref card) > 0)
            {
                SendNCardsRequest request = currentDevice.getCurrentRequest(false) as SendNCardsRequest;
                if (request != null)
                {
                    if (request.doUpdate(card))
                    {
                        generateEvent(GenerateEventType.NCardSendSuccess, -1);
                    }
                    else
                    {
                        generateEvent(GenerateEventType.NCardSendFaild, -1);
                    }
                }
                handleRequest();
            }
        }
        private void readingBackAccessPri(List<CARD_INFO_V4> cardList)
        {
            foreach (CARD_INFO_V4 card in cardList)
            {
                if (card.Deleted == 0)
                {
                    card.setDelete();
                    localDataBase.localRequestOk(
                       card.TempinfoToInsertIntoDatabase(currentDevice.di), null);
                }
            }
        }
        protected int getNCard(ref NCARD card)
        {
            return ImportDll.GetNCards(buffer, ref card);
        }
    }

    public class JLMTimeGroupPackage : AccessPackage
    {
        public JLMTimeGroupPackage(byte[] buffer) : base(buffer) { }
        /// <summary>
        /// Same flow, except the parse fills a list of time groups, and the count that getWorkTimes
        /// returns gates the handling.
        /// </summary>
        protected override void handlePackage()
        {
            List<JLMTIMEGROUP> times = new List<JLMTIMEGROUP>();
            if (getWorkTimes(times) > 0)
            {
                SendJLMTimeGroupRequest request = currentDevice.getCurrentRequest(false) as SendJLMTimeGroupRequest;
                if (request != null)
                {
                    if (request.doUpdate(times))
                    {
                        generateEvent(GenerateEventType.JLMTimeGroupSendSuccess, -1);
                    }
                    else
                    {
                        generateEvent(GenerateEventType.JLMTimeGroupSendFaild, -1);
                    }
                }
                handleRequest();
            }
        }
        private void readingBackAccessPri(List<CARD_INFO_V4> cardList)
        {
            foreach (CARD_INFO_V4 card in cardList)
            {
                if (card.Deleted == 0)
                {
                    card.setDelete();
                    localDataBase.localRequestOk(
                       card.TempinfoToInsertIntoDatabase(currentDevice.di), null);
                }
            }
        }
        /// <summary>
        /// Allocates unmanaged room for four JLMTIMEGROUP structs and lets the DLL fill them from
        /// buffer and packageOldLength. It then copies count structs out and frees the block. times
        /// is cleared first, so the list holds only this package's groups.
        /// </summary>
        protected int getWorkTimes(List<JLMTIMEGROUP> times)
        {
            int timeSize = Marshal.SizeOf(typeof(JLMTIMEGROUP));
            int count = 0;
            IntPtr ptrTimes = Marshal.AllocHGlobal(timeSize * 4);
            times.Clear();
            count = ImportDll.GetJLMWorkTime(buffer, this.packageOldLength, ptrTimes);
            for (int index = 0; index < count; index++)
            {
                // Entry index starts at index * timeSize. For example, if the struct were 12
                // bytes, entry 2 would start 24 bytes in. ToInt64 keeps the arithmetic from
                // truncating addresses in 64-bit processes.
                JLMTIMEGROUP time = (JLMTIMEGROUP)Marshal.PtrToStructure(new IntPtr(ptrTimes.ToInt64() + index * timeSize), typeof(JLMTIMEGROUP));
                times.Add(time);
            }
            Marshal.FreeHGlobal(ptrTimes);
            return count;
        }
    }

    /// <summary>
    /// LED显示设置包
    /// </summary>
    public class SettingLedPackage : BrunVoicePackage
    {
        public SettingLedPackage(byte[] buffer) : base(buffer) { }
        /// <summary>
        /// Only the success and failure events are overridden; the handling comes from
        /// BrunVoicePackage.
        /// </summary>
        protected override GenerateEventType SuccessEvent
        {
            get { return GenerateEventType.LedSettingOK; }
        }

        protected override GenerateEventType FaildEvent
        {
            get { return GenerateEventType.LedSettingFaild; }
        }
    }
    public class UpgradeFirewarePackage : BrunVoicePackage
    {
        public UpgradeFirewarePackage(byte[] buffer) : base(buffer) { }

        /// <summary>
        /// Like the LED package, this only names the firmware-upgrade events for BrunVoicePackage.
        /// </summary>
        protected override GenerateEventType SuccessEvent
        {
            get { return GenerateEventType.UpgradeFirmwareOK; }
        }

        protected override GenerateEventType FaildEvent
        {
            get { return GenerateEventType.UpgradeFirmwareFaild; }
        }
    }
    public class CashOutputPackage : AccessPackage
    {
        public CashOutputPackage(byte[] buffer) : base(buffer) { }
        /// <summary>
        /// Reads the output group and calls getCurrentRequest(false). It raises no event and does
        /// not call handleRequest.
        /// </summary>
        protected override void handlePackage()
        {
            byte group = 0;
            ImportDll.GetOutPutOpenDoor(buffer, ref group);
            currentDevice.getCurrentRequest(false);
        }
    }

}
