/*
 * Dispatches frames from 4G access devices to package classes, like the plain access dispatcher.
 * It adds 4G variants for registration, time links and event logs, plus extra setting and cabinet
 * codes. The top-level type is read from the first byte, but QINGSHI_SETTING_SPECIALID needs a
 * second-level sub-type from ImportDll.GetSubPackageType before a class can be chosen. Every
 * unmatched code or sub-type returns NopPackage, never null. The class has no access modifier, so
 * it is internal to its assembly.
 */
using MidaNo;
using MidaNo.Package;
using ZenteRia.Model;

namespace FenroRia {
    class FourGAccessDeviceOperation : DeviceOperationBase {
        public override PackageBase getPackage(byte[] buffer) {
            switch (getPackageType(buffer)) {
                // Unlike AccessDeviceOperation, plain DF_CARD frames here also go to
                // FourGRegisterPackage, with false as the flag instead of true.
                case PackageType.DF_CARD://门禁卡注册管理
                    return new FourGRegisterPackage(buffer, false);
                case PackageType.HUAFAN_4G_REGISTER:
                    return new FourGRegisterPackage(buffer, true);
                case PackageType.DF_CARD_CLOCK://门禁时间管理
                    return new FourGAccessLinkPackage(buffer);
                case PackageType.DF_EVENTLOG://门禁记录
                    return new FourGAccessEventPackage(buffer);
                case PackageType.DF_FINGERPRINTLINK:
                    return new FingerLinkPackage(buffer);
                case PackageType.DF_TIMEPRIVILEGE:
                    return new AccessPriPackage(buffer);
                case PackageType.DF_TIMEPRIVILEGEGROUP:
                    return new TimeGroupPackage(buffer);
                case PackageType.DF_TIMEPRIVILEGEGROUPLINK:
                    return new PriGroupPackage(buffer);
                case PackageType.DF_CARD_INTERLOCK:
                    return new CardTunnelPackage(buffer);
                case PackageType.DF_FINGERPRINT_INTERLOCK:
                    return new FingerTunnelPackage(buffer);
                case PackageType.DF_UNKNOW_CARD:
                    return new CardPasswordPackage(buffer);
                case PackageType.DF_UNKNOW_FINGERPRINT:
                    return new FingerPasswordPackage(buffer);
                case PackageType.DF_SEND_FINGERPRINT:
                    return new SendFingerDataPackage(buffer);
                case PackageType.DF_GET_FINGERPRINT:
                    return new GetFingerDataPackage(buffer);
                case PackageType.QINGSHI_TUNNEL:
                    return new TunnelSettingPackage(buffer);
                case PackageType.QINGSHI_SETTING_PASSWORD:
                    return new PasswordSettingPackage(buffer);
                case PackageType.QINGSHI_SETTING_SPECIALID:
                    // The sub-type, not the first byte, decides the class here. For example, a
                    // sub-type of 6 yields IPCameraPackage and 9 yields ClearInfoPackage.
                    switch (ImportDll.GetSubPackageType(buffer)) {
                        case 1:
                            return new NCardsPackage(buffer);
                        case 2:
                            return new CashOutputPackage(buffer);
                        case 3:
                            return new ComboCardPackage(buffer);
                        case 4:
                            return new Access_GroupPackage(buffer);
                        case 5:
                            return new NGroupPackage(buffer);
                        case 6:
                            return new IPCameraPackage(buffer);
                        case 7:
                            return new ComboSepcialPackage(buffer);
                        case 8:
                            return new SingleSepcialPackage(buffer);
                        case 9: {
                            return new ClearInfoPackage(buffer);
                        }
                        // Sub-types outside 1 to 9 fall back to NopPackage and return directly, so
                        // control never falls through to the next outer case.
                        default:
                            return new NopPackage(buffer);
                    }
                // Cabinet-coded frames are accepted by this dispatcher too, mapping to
                // JLMTimeGroupPackage and AccessValidPackage.
                case PackageType.CABINET_CONTROL_ECHOPORT://上报的门锁开门时间设置
                    return new JLMTimeGroupPackage(buffer);
                case PackageType.CABINET_CARD_INVALID_REASON:
                    return new AccessValidPackage(buffer);
            }
            return new NopPackage(buffer);
        }
    }
}
