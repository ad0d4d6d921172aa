using System;
using System.Linq;

namespace Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument
{
    /// <summary>
    /// Identity and fitting data read from one hearing instrument.
    /// </summary>
    public interface IIdentificationData
    {
        string SerialNumber { get; }

        Version ReleasePackageVersion { get; }

        /// <summary>
        /// Gets the generic model of the device.
        /// </summary>
        uint GenericModel { get; }

        Version GenericModelVersion { get; }

        /// <summary>
        /// The guid for the uPM that has last fit the audiogram into the instrument.
        /// </summary>
        string FittingApplicationId { get; }

        Version FittingApplicationVersion { get; }

        DateTime LastFittingDate { get; }

        uint InternalInstrumentBrand { get; }

        uint InternalInstrumentModel { get; }

        uint HardwarePlatformConfiguration { get; }

        Version HardwarePlatformConfigurationVersion { get; }

        Version BrandedProductModelVersion { get; }

        string BatteryType { get; }

        string BatterySize { get; }

        string CompanionSerialNumber { get; }

        /// <summary>
        /// Both companion ids are exposed so each instrument can refer to its partner device.
        /// </summary>
        public string ThisDeviceCompanionId { get; }

        public string OtherDeviceCompanionId { get; }

        string AudiologicalStyle { get; }

        String ManufacturerNameString { get; }

        String ModelNumberString { get; }

        String SoftwareRevisionString { get; }

        String Telecoil { get; }

        /// <summary>
        /// The version of the hearing instruments final image.
        /// </summary>
        Version FinalImageVersion { get; }

        /// <summary>
        /// The type number of the instrument (may differ from Model).
        /// </summary>
        uint? Style { get; }

        /// <summary>
        /// Nullable, so a missing pairing timer is not read as zero.
        /// </summary>
        uint? PairingTimer { get; }

        /// <summary>
        /// Fitting id uploaded to HiLog
        /// </summary>
        Guid? FittingId { get; }
    }
}
