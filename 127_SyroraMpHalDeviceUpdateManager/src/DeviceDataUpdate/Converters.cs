/*
 * Extension methods that translate enum values between the device update manager's own types and
 * the chip service's types, one matching member per case. Package categories go toward the chip
 * service and data update statuses come back from it. A value without a matching case throws
 * ArgumentOutOfRangeException, which carries the argument name and the offending value.
 */
using System;
using Syrora.MpHal.ChipService;

namespace Syrora.MpHal.DeviceUpdateManager.DeviceDataUpdate
{
    internal static class Converters
    {
        /// <summary>
        /// Maps SpokenNotifications and Nda to the chip service members of the same name. For
        /// example, Nda passed in returns ChipService.PackageCategory.Nda.
        /// </summary>
        public static ChipService.PackageCategory Convert(this Syrora.MpHal.DeviceUpdateManager.PackageCategory packageCategory)
        {
            // Only the chip service's categories are mapped, so any other category raises ArgumentOutOfRangeException.
            switch (packageCategory)
            {
                case DeviceUpdateManager.PackageCategory.SpokenNotifications:
                    return ChipService.PackageCategory.SpokenNotifications;
                case DeviceUpdateManager.PackageCategory.Nda:
                    return ChipService.PackageCategory.Nda;
                default:
                    // The null message makes the framework's default out-of-range text appear,
                    // with the rejected value exposed as ActualValue.
                    throw new ArgumentOutOfRangeException(nameof(packageCategory), packageCategory, null);
            }
        }

        /// <summary>
        /// Works in the reverse direction, turning a chip service data update status into the
        /// manager's status across Unknown, NotInUpdateMode, UpdateReady, ProcessingUpdate and
        /// Updated. A value outside these five reaches the default and throws.
        /// </summary>
        public static DeviceUpdateManager.DeviceDataUpdateStatus Convert(this ChipService.DeviceDataUpdateStatus packageCategory)
        {
            switch (packageCategory)
            {
                case ChipService.DeviceDataUpdateStatus.Unknown:
                    return DeviceUpdateManager.DeviceDataUpdateStatus.Unknown;
                case ChipService.DeviceDataUpdateStatus.NotInUpdateMode:
                    return DeviceUpdateManager.DeviceDataUpdateStatus.NotInUpdateMode;
                case ChipService.DeviceDataUpdateStatus.UpdateReady:
                    return DeviceUpdateManager.DeviceDataUpdateStatus.UpdateReady;
                case ChipService.DeviceDataUpdateStatus.ProcessingUpdate:
                    return DeviceUpdateManager.DeviceDataUpdateStatus.ProcessingUpdate;
                case ChipService.DeviceDataUpdateStatus.Updated:
                    return DeviceUpdateManager.DeviceDataUpdateStatus.Updated;
                default:
                    throw new ArgumentOutOfRangeException(nameof(packageCategory), packageCategory, null);
            }
        }
    }
}
