/*
 * Translates device-data update statuses, status information, package categories and update
 * packages between the hardware layer and the business logic. The status mapping is used alone and
 * inside the status-information conversion, which pairs the translated status with the update
 * token. The enum conversions here throw ArgumentOutOfRangeException for any value they do not
 * list rather than returning null, so an unmapped value reaches the caller as an exception.
 * Packages convert in either direction by copying only their JSON string.
 */
using System;

using Syrora.MpHal.DeviceUpdateManager;

namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade
{
    internal static class DeviceDataUpdateStatusExtensions
    {
        /// <summary>
        /// Four hardware statuses keep their names; the fifth, UpdateInProgress, is renamed.
        /// </summary>
        internal static DeviceDataUpdateStatus ToPhoenixType(
            this global::Syrora.MpHal.DeviceUpdateManager.DeviceDataUpdateStatus deviceDataStatus)
        {
            DeviceDataUpdateStatus deviceDataUpdateStatus;

            switch (deviceDataStatus)
            {
                case global::Syrora.MpHal.DeviceUpdateManager.DeviceDataUpdateStatus.Ok:
                    deviceDataUpdateStatus = DeviceDataUpdateStatus.Ok;
                    break;

                case global::Syrora.MpHal.DeviceUpdateManager.DeviceDataUpdateStatus.Pending:
                    deviceDataUpdateStatus = DeviceDataUpdateStatus.Pending;
                    break;

                // UpdateInProgress is the only status that changes name, becoming
                // PackageConsumptionStarted.
                case global::Syrora.MpHal.DeviceUpdateManager.DeviceDataUpdateStatus.UpdateInProgress:
                    deviceDataUpdateStatus = DeviceDataUpdateStatus.PackageConsumptionStarted;
                    break;

                case global::Syrora.MpHal.DeviceUpdateManager.DeviceDataUpdateStatus.OperationInProgress:
                    deviceDataUpdateStatus = DeviceDataUpdateStatus.OperationInProgress;
                    break;

                case global::Syrora.MpHal.DeviceUpdateManager.DeviceDataUpdateStatus.OldDeviceData:
                    deviceDataUpdateStatus = DeviceDataUpdateStatus.OldDeviceData;
                    break;

                default:
                    // The unmapped value is passed as the actual value, so it appears in the
                    // exception.
                    throw new ArgumentOutOfRangeException(nameof(deviceDataStatus), deviceDataStatus, null);
            }

            return deviceDataUpdateStatus;
        }

        /// <summary>
        /// The status goes through the mapping above, so an unmapped status throws here too; the
        /// update token is copied unchanged.
        /// </summary>
        internal static DeviceDataUpdateStatusInformation ToPhoenixType(
            this global::Syrora.MpHal.DeviceUpdateManager.DeviceDataStatus deviceDataStatus)
        {
            return new DeviceDataUpdateStatusInformation
                       {
                           DeviceDataUpdateStatus = ToPhoenixType(deviceDataStatus.DeviceDataUpdateStatus),
                           UpdateToken = deviceDataStatus.UpdateToken
                       };
        }

        /// <summary>
        /// SpokenNotifications and DeviceData are the package categories handled; any other
        /// category throws.
        /// </summary>
        internal static PackageCategory ToHalType(
            this Galmeria.Phoenix.BusinessLogic.DeviceDataUpdate.PackageCategory packageCategory)
        {
            switch (packageCategory)
            {
                case global::Galmeria.Phoenix.BusinessLogic.DeviceDataUpdate.PackageCategory.SpokenNotifications:
                    return global::Syrora.MpHal.DeviceUpdateManager.PackageCategory.SpokenNotifications;

                case global::Galmeria.Phoenix.BusinessLogic.DeviceDataUpdate.PackageCategory.DeviceData:
                    return global::Syrora.MpHal.DeviceUpdateManager.PackageCategory.DeviceData;

                default:
                    throw new ArgumentOutOfRangeException(nameof(packageCategory), packageCategory, null);
            }
        }

        /// <summary>
        /// Only UpdatePackageJson is carried over.
        /// </summary>
        internal static DeviceDataUpdate.DeviceDataUpdatePackage ToPhoenixType(
            this DeviceDataUpdatePackage package)
        {
            return new DeviceDataUpdate.DeviceDataUpdatePackage
                       {
                           UpdatePackageJson = package.UpdatePackageJson
                       };
        }

        /// <summary>
        /// Mirrors the conversion above, again copying only UpdatePackageJson.
        /// </summary>
        internal static DeviceDataUpdatePackage ToHalType(
            this DeviceDataUpdate.DeviceDataUpdatePackage package)
        {
            return new DeviceDataUpdatePackage
                       {
                           UpdatePackageJson = package.UpdatePackageJson
                       };
        }
    }
}
