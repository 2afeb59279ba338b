/*
 * Routes each decoded device packet to the object that processes it. One process-wide instance
 * creates a handler object for each kind of packet when it is built. getHandler chooses among
 * these objects by PackageType with a switch, so one object serves every packet of its types for
 * every caller. Several acknowledgement types share a handler, and a type with no case of its own
 * gets the heartbeat handler rather than null, so a caller can always invoke the result.
 */
using ZenteRia.NewAccess.Constant;
using System;

namespace ZenteRia.NewAccess.PackageHandler
{
    /// <summary>
    /// 设备应答十六进制包的动作代理类
    /// </summary>
    public class PakcageHandlerManagement
    {
        /// <summary>
        /// A single shared instance. Every handler object is created once and reused for all
        /// packets.
        /// </summary>
        public static readonly PakcageHandlerManagement Instance = new PakcageHandlerManagement();

        /// <summary>
        /// The constructor is private, so Instance is the only object. The handler fields below are
        /// created by their initializers when that instance is built during static initialization,
        /// before any call to getHandler.
        /// </summary>
        private PakcageHandlerManagement() { }

        /// <summary>
        /// Serves KeepAlive packets and is also the fallback at the end of getHandler, so a change
        /// to its behaviour also affects every packet type that has no case.
        /// </summary>
        KeepLinkHandler keepLink = new KeepLinkHandler();
        RegisterHandler register = new RegisterHandler();
        VerifyPriHandler verifyPri = new VerifyPriHandler();
        PasswordHandler publicPassword = new PasswordHandler();
        VerifyTimeHandler verifyTime = new VerifyTimeHandler();
        TimeGroupHandler tm = new TimeGroupHandler();
        ScheduleHandler scheduleHandler = new ScheduleHandler();
        HolidayHandler holiday = new HolidayHandler();
        /// <summary>
        /// EventHandler resolves to the handler type in this namespace, which takes precedence over
        /// System.EventHandler from the using directive. It is built with no arguments, unlike a
        /// delegate.
        /// </summary>
        EventHandler eventH = new EventHandler();
        PriHandler priHandler = new PriHandler();
        ComboHandler comboHandler = new ComboHandler();

        /// <summary>
        /// One object answers ACK_DeletePri, ACK_DeleteID and ACK_DeleteAllPri, so any change to it
        /// applies to all three.
        /// </summary>
        AckPriHandler ackPri = new AckPriHandler();
        /// <summary>
        /// Likewise shared by ACK_SyncTime, ACK_DeleteTime and ACK_ClearAllTime.
        /// </summary>
        AckTimePriHandler ackTime = new AckTimePriHandler();
        SyncTimeHandler syncTime = new SyncTimeHandler();
        QueryDeviceHandler queryDevice = new QueryDeviceHandler();

        RequestCenterValidationHandler centerVlidationHandler = new RequestCenterValidationHandler();
        AckUnlockInstructionHandler ackUnlockInstructionHandler = new AckUnlockInstructionHandler();
        AckEmergencyOpenHandler ackEmergencyOpenHandler = new AckEmergencyOpenHandler();
        AckEmergencyShutHandler ackEmergencyShutHandler = new AckEmergencyShutHandler();
        AcklRResetHandler acklRResetHandler = new AcklRResetHandler();
        DuressAlarmHandler duressAlarmHandler = new DuressAlarmHandler();

        // 采集指纹
        AckRequestUploadFingerprintHandler ackRequestUploadFingerprintHandler = new AckRequestUploadFingerprintHandler();
        /// <summary>
        /// Handles the fingerprint data packets themselves, while the field above handles the ack
        /// to the upload request. The two are reached from different PackageType values.
        /// </summary>
        UploadFingerprintHandler uploadFingerprintHandler = new UploadFingerprintHandler();
        // 下载指纹
        AckDownFingerprintHandler ackDownFingerprintHandler = new AckDownFingerprintHandler();

        // 应答获取事件包
        AckSendGetEventPackageHandler ackGetEventPackageHandler = new AckSendGetEventPackageHandler();

        // 应答权限验证包
        AckVeriyPriHandler ackVeiryPriHandler = new AckVeriyPriHandler();

        // 应答上传设备信息包
        AckUploadDevVersionHandler ackUploadDevVersionHandler = new AckUploadDevVersionHandler();

        /// <summary>
        /// Maps each packet type to its handler. Several ack types share one handler.
        /// </summary>
        public IPakcageHandler getHandler(PackageType type)
        {
            // Each case returns a field, so repeated calls with one type yield the same object,
            // and the result is never null.
            switch (type)
            {
                // 保活连接包应答 0x0E
                case PackageType.KeepAlive:
                    return keepLink;
                // ACK_GetEvent goes to eventH, while ACK_UploadEvent further down goes to a
                // different handler.
                case PackageType.ACK_GetEvent:
                    return eventH;
                case PackageType.ACK_Register:
                    return register;
                case PackageType.ACK_SyncTimeCmd:
                    return syncTime;
                case PackageType.ACK_QueryDevice:
                    return queryDevice;
                case PackageType.VerifyTime:
                    return verifyTime;
                case PackageType.VerifyPri:
                    return verifyPri;
                // VerifyPri and ACK_VerifyPri are distinct types served by different objects.
                case PackageType.ACK_VerifyPri:
                    return ackVeiryPriHandler;
                case PackageType.ACK_DeletePri:
                case PackageType.ACK_DeleteID:
                case PackageType.ACK_DeleteAllPri:
                    return ackPri;
                case PackageType.UploadPri:
                    return priHandler;
                case PackageType.SyncCombo:
                    return comboHandler;
                case PackageType.ACK_SyncTime:
                case PackageType.ACK_DeleteTime:
                case PackageType.ACK_ClearAllTime:
                    return ackTime;
                // ClockSync maps to the TimeGroupHandler, whose packageLength is 32 and which
                // keeps only items starting with 0xA3.
                case PackageType.ClockSync:
                    return tm;
                case PackageType.ScheduleSync:
                    return scheduleHandler;
                case PackageType.HolidaySync:
                    return holiday;

                // 公共密码
                case PackageType.SyncPublicPassword:
                    return publicPassword;

                    // 请求中心验证
                case PackageType.RequestCenterValidation:
                    return centerVlidationHandler;

                case PackageType.ACK_UnlockInstruction:
                    return ackUnlockInstructionHandler;
                case PackageType.ACK_EmergencyOpen:
                    return ackEmergencyOpenHandler;

                case PackageType.ACK_EmergencyShut:
                    return ackEmergencyShutHandler;

                case PackageType.ACK_RReset:
                    return acklRResetHandler;

                // card or fingerprint DuressAlarm
                case PackageType.UploadAlarm:
                    return duressAlarmHandler;

                // 请求上传指纹应答
                case PackageType.ACK_UploadFingerprint:
                    return ackRequestUploadFingerprintHandler;
                // 上传指纹
                case PackageType.UploadFingerprint:
                    return uploadFingerprintHandler;
                // 下载指纹应答
                case PackageType.ACK_DownloadFingerprint:
                    return ackDownFingerprintHandler;
                // 应答获取事件包
                case PackageType.ACK_UploadEvent:
                    return ackGetEventPackageHandler;
                // 应答设备上传版本
                case PackageType.ACK_UploadDevVersion:
                    return ackUploadDevVersionHandler;
                // Any packet type not listed falls back to the heartbeat handler.
                default:
                    // A PackageType that is added to the enum without a case lands here without
                    // any error, so a new type needs its own case to reach its handler.
                    return keepLink;
            }
        }
       

    }
}
