/*
 * Maps a business-layer upgrade package onto the lower layer's update package, unwrapping the vent
 * to its value and padding the driver bytes.
 */
using System;
using Galmeria.Phoenix.BusinessLogic.DeviceUpdate;
using Galmeria.Phoenix.BusinessLogic.UpgradeSession;

namespace Galmeria.Phoenix.BusinessLogic.FirmwareUpgradeManager.HIUpgrade;

internal static class PackageConverter {
	public static UpdatePackage ConvertBlPackageToHalPackage(HiUpgradePackage blUpgradePackage) {
		var halPackage = new UpdatePackage {
			UpdateId = blUpgradePackage.UpgradeId,
			FirmwareImage = blUpgradePackage.FirmwareImage,
			DriverRoute = blUpgradePackage.DriverRoute,
			MagicWord = blUpgradePackage.MagicWord,
			Vent = blUpgradePackage.Vent?.Value,
			DriverBytes = CopyAndAlignWithDataWidth(blUpgradePackage.DriverBytes, 4)
		};
		return halPackage;
	}

	private static byte[] CopyAndAlignWithDataWidth(byte[] srcBytes, int width) {
		// For example 10 bytes at width 4 give (4-2)%4 = 2 extra bytes, so 12, and 8 bytes give 0.
		// Added bytes stay zero.
		var nearestMulitple = (width - srcBytes.Length % width) % width;
		var destBytes = new byte[srcBytes.Length + nearestMulitple];
		Array.Copy(srcBytes, destBytes, srcBytes.Length);
		return destBytes;
	}
}
