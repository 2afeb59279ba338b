/*
 * Shared dispatch base: the frame type is the first buffer byte, and the default getPackage
 * returns null.
 */
using MidaNo;
using MidaNo.Package;
using ZenteRia.Model;

namespace FenroRia {
	public abstract class DeviceOperationBase {
        public DeviceOperationBase() {
        }

		protected PackageType getPackageType(byte[] buffer) {
			return (PackageType)buffer[0];
		}

		public virtual PackageBase getPackage(byte[] buffer) {
			return null;
		}
    }
}
