/*
 * Maps a storage-cabinet frame to its package class by the type code in the first byte, falling
 * back to NopPackage for any code not listed.
 */
using MidaNo;
using SysaniaCommon;
using SysaniaCommon.Function;
using SysaniaCommon.Log;
using MidaNo.Package;

namespace FenroRia {
    public class CabinDeviceOperation : DeviceOperationBase {
        public override PackageBase getPackage(byte[] buffer) {
            switch (getPackageType(buffer)) {
                case PackageType.CABINET_USER://储物柜主机用户管理
                    return new CabinRegisterPackage(buffer, false);
                // Both user and 4G registration frames build CabinRegisterPackage. Only the flag
                // differs: false for CABINET_USER and true here.
                case PackageType.HUAFAN_4G_REGISTER:
                    return new CabinRegisterPackage(buffer, true);
                case PackageType.CABINET_EVENT://储物柜事件包
                    return new CabinEventPackage(buffer);
                // Two unrelated type codes share this case, and both yield BrunVoicePackage.
                case PackageType.DF_UNKNOW_CARD:
                case PackageType.DF_TIMEPRIVILEGEGROUP:
                    return new BrunVoicePackage(buffer);
                case PackageType.CABINET_UPGRADE_REQUEST:
                    return new UpgradeFirewarePackage(buffer);
                case PackageType.CABINET_CONTROL_REQUEST:
                    return new SettingLedPackage(buffer);
            }
            return new NopPackage(buffer);
        }
    }
}
