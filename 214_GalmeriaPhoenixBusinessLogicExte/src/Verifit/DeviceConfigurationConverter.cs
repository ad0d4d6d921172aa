/*
 * Translates a business-logic Verifit configuration into the device manager's DeviceConfiguration.
 * Each field has its own Convert overload: the measurement method uses a fixed mapping, the RECD
 * source uses special cases and then the enum name, and stimulus and rationale parse their Key as
 * an enum name. A failed conversion throws FormatException, which ConvertToDeviceConfiguration
 * catches, logs as a warning and turns into a null result.
 */
using System;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.HardwareAbstraction.ClfsDeviceManager;

namespace Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.Verifit
{
    static class DeviceConfigurationConverter
    {
        public static DeviceConfiguration ConvertToDeviceConfiguration(
            VerifitConfiguration configuration, ILogging logging)
        {
            // If any one field fails to convert, the whole result is null; only FormatException is
            // caught here.
            try
            {
                return new DeviceConfiguration()
                {
                    MeasurementMode = Convert(configuration.MeasurementMethod),
                    Rationale = configuration.Rationale != null ? Convert(configuration.Rationale) : RationaleId.NoRationale,
                    StimulusId = configuration.Stimulus != null ? Convert(configuration.Stimulus) : StimulusId.Noise,
                    RECDSource = Convert(configuration.RECDSource)
                };
            }
            catch (FormatException exception)
            {
                logging?.Warn(exception.Message);
                return null;
            }
        }

        private static HardwareAbstraction.ClfsDeviceManager.RECDSource Convert(RECDSource recdSource)
        {
            // The client's stored Verifit measurement is the RECD the device measured, and a client no
            // RECD applies to gets the device's standard one; the other sources go through the enum
            // name, which both RECDSource enums share.
            if (recdSource == RECDSource.ClientMeasurement)
            {
                return HardwareAbstraction.ClfsDeviceManager.RECDSource.DeviceMeasured;
            }

            if (recdSource == RECDSource.NotApplicable)
            {
                return HardwareAbstraction.ClfsDeviceManager.RECDSource.Standard;
            }

            // Any other value maps to the device member with the same name; a name the device enum
            // lacks falls through to the exception.
            if (Enum.TryParse(recdSource.ToString(), out HardwareAbstraction.ClfsDeviceManager.RECDSource result))
            {
                return result;
            }

            throw new FormatException(System.FormattableString.Invariant(
                $"It was not possible to convert given BL RECD source to HAL RECD source. BL RECD source = {recdSource}"));
        }

        public static StimulusId Convert(Stimulus stimulus)
        {
            // A null stimulus or a null key makes TryParse fail and throw. Matching is by member
            // name and is case-sensitive.
            if (Enum.TryParse(stimulus?.Key, out StimulusId result))
            {
                return result;
            }

            throw new FormatException(System.FormattableString.Invariant(
                $"It was not possible to convert given stimulus to CLFS stimulus. Stimulus key = {stimulus?.Key}, stimulus name = {stimulus?.LocalizedName}"));
        }

        /// <summary>
        /// Mirrors ToMeasurementMethod in ClfsDeviceExtensions, so RealEar, TestBox and OnEar
        /// survive a round trip, while any other method comes back as OnEar.
        /// </summary>
        public static MeasurementMode Convert(MeasurementMethod method)
        {
            // RealEar maps to RECD and TestBox to the test box; every other method is measured on the ear.
            return method == MeasurementMethod.RealEar ? MeasurementMode.RECD : method == MeasurementMethod.TestBox ? MeasurementMode.TestBox : MeasurementMode.OnEar;
        }

        private static RationaleId Convert(Rationale rationale)
        {
            // Follows the same rule as the stimulus conversion: the Key must name a RationaleId
            // member, or FormatException is thrown.
            if (Enum.TryParse(rationale?.Key, out RationaleId result))
            {
                return result;
            }

            throw new FormatException(System.FormattableString.Invariant(
                $"It was not possible to convert given rationale to CLFS rationale. Rationale key = {rationale?.Key}, rationale name = {rationale?.LocalizedName}"));
        }
    }
}
