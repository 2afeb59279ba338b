/*
 * Turns a raw access-controller frame into a typed package object. The base class reads the type
 * code from the first byte, and getPackage picks the package class to construct from it, passing
 * the whole buffer on unchanged. Any type code without a case here yields a NopPackage rather than
 * null.
 */
using MidaNo;
using SysaniaCommon;
using SysaniaCommon.Log;
using SysaniaCommon.Function;
using MidaNo.Package;

namespace FenroRia {
    public class AccessDeviceOperation : DeviceOperationBase {
        public override PackageBase getPackage(byte[] buffer) {
            switch (getPackageType(buffer)) {
                case PackageType.DF_CARD://门禁卡注册管理
                    return new AccessRegisterPackage(buffer, false);
                // Registration frames share a shape with the 4G variant but are built by a
                // different class. The flag passed is false for DF_CARD and true here.
                case PackageType.HUAFAN_4G_REGISTER:
                    return new FourGRegisterPackage(buffer, true);
                case PackageType.DF_CARD_CLOCK://门禁时间管理
                    return new AccessLinkPackage(buffer);
                case PackageType.DF_EVENTLOG://门禁记录
                    return new AccessEventPackage(buffer);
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
            }
            // Reached for every unmatched type code, so callers always get a non-null package.
            return new NopPackage(buffer);
        }
    }
}
