/*
 * Translates capability reports between the REM module's enums and AutoFit's. GetValueOf is the
 * lookup entry point. It maps the requested AutoFit capability to the module's name with
 * ToRemCapability, finds that entry in the module's capability array, and converts its value with
 * ToAutoFitValue. ToAutoFitCapability converts capability names in the other direction. Every
 * switch here throws NotSupportedException on a value it does not list.
 */
using System;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.AutoFit;
using Galmeria.Phoenix.HardwareAbstraction.RemSystemManager;

namespace Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.AutoFit
{
    public static class CapabilitiesExtensions
    {
        /// <summary>
        /// A capability the module does not report counts as NotSupported rather than an error, so
        /// the array needs to hold only the capabilities the module knows.
        /// </summary>
        public static AutoFitCapabilityValue GetValueOf(this RemSystemCapability[] capabilities, AutoFitCapability capability)
        {
            if (capabilities == null)
            {
                throw new ArgumentNullException(nameof(capabilities));
            }

            // The REM module has no counterpart of these two, so its array never holds them.
            if (capability is AutoFitCapability.IceAutomat or AutoFitCapability.AudiometricSignalGenerator)
            {
                return AutoFitCapabilityValue.NotSupported;
            }

            // ToRemCapability has no case for IceAutomat or AudiometricSignalGenerator and would
            // throw for them, so they must return before this line. Array.Find returns the first
            // matching entry, so if the module lists a capability twice, the later entry is
            // ignored.
            RemSystemCapability found = Array.Find(capabilities, pair => pair.Capability == capability.ToRemCapability());
            if (found == null)
            {
                return AutoFitCapabilityValue.NotSupported;
            }

            return found.Value.ToAutoFitValue();
        }

        /// <summary>
        /// Maps the seven listed module values onto five AutoFit values: Enabled and Available both
        /// become Available, and Disabled and NotAvailable both become NotAvailable. Any other
        /// value throws NotSupportedException.
        /// </summary>
        public static AutoFitCapabilityValue ToAutoFitValue(this RemCapabilityValue value)
        {
            switch (value)
            {
                case RemCapabilityValue.Undefined:
                    return AutoFitCapabilityValue.Undefined;
                case RemCapabilityValue.Supported:
                    return AutoFitCapabilityValue.Supported;
                // The REM module reports a capability it offers as Enabled (the probe guide AutoFit reads as
                // available), one it does not offer as Disabled.
                case RemCapabilityValue.Enabled:
                case RemCapabilityValue.Available:
                    return AutoFitCapabilityValue.Available;
                case RemCapabilityValue.Disabled:
                case RemCapabilityValue.NotAvailable:
                    return AutoFitCapabilityValue.NotAvailable;
                case RemCapabilityValue.UnSupported:
                    return AutoFitCapabilityValue.NotSupported;
                default:
                    throw new NotSupportedException();
            }
        }

        /// <summary>
        /// The two capability mappings must stay exact inverses. The pairs whose names differ: MpoEnabled with
        /// MpoLimiterEnabled; the REM module's names for AutoFit's max SPL (AutoFit's max SPL is sent as the module's max
        /// sound level), MPO measurement and target curve. Only the module's two calibrations (speech mapping and tube) both
        /// come back as AutoFit's calibration measurement.
        /// </summary>
        public static RemCapability ToRemCapability(this AutoFitCapability capability)
        {
            // Capabilities without a case, among them IceAutomat and AudiometricSignalGenerator,
            // throw NotSupportedException, so callers going through GetValueOf rely on its early
            // return for those two.
            switch (capability)
            {
                case AutoFitCapability.RemEnabled:
                    return RemCapability.RemEnabled;
                case AutoFitCapability.RposeEnabled:
                    return RemCapability.RposeEnabled;
                case AutoFitCapability.RecdEnabled:
                    return RemCapability.RecdEnabled;
                case AutoFitCapability.RECDMeasurement:
                    return RemCapability.RECDMeasurement;
                case AutoFitCapability.CalibrationMeasurement:
                    return RemCapability.CalibrationMeasurement;
                case AutoFitCapability.MpoEnabled:
                    return RemCapability.MpoLimiterEnabled;
                case AutoFitCapability.ProbeGuide:
                    return RemCapability.ProbeGuide;
                case AutoFitCapability.TestBoxSimultaneousBinauralMeasurement:
                    return RemCapability.TestBoxSimultaneousBinauralMeasurement;
                case AutoFitCapability.MaxSPL:
                    return RemCapability.MaxSoundLevel;
                case AutoFitCapability.MPOMeasurement:
                    return RemCapability.Mpo;
                case AutoFitCapability.SetTargetCurve:
                    return RemCapability.SetCustomTargetCurve;
                default:
                    throw new NotSupportedException();
            }
        }

        /// <summary>
        /// CalibrationMeasurement, CalibrationSpeechMd and CalibrationTube all give
        /// CalibrationMeasurement, so a round trip loses the last two. For example, CalibrationTube
        /// becomes CalibrationMeasurement here, and ToRemCapability turns that into
        /// RemCapability.CalibrationMeasurement, not CalibrationTube. Any unlisted module
        /// capability throws NotSupportedException.
        /// </summary>
        public static AutoFitCapability ToAutoFitCapability(this RemCapability capability)
        {
            switch (capability)
            {
                case RemCapability.RemEnabled:
                    return AutoFitCapability.RemEnabled;
                case RemCapability.RposeEnabled:
                    return AutoFitCapability.RposeEnabled;
                case RemCapability.RecdEnabled:
                    return AutoFitCapability.RecdEnabled;
                case RemCapability.RECDMeasurement:
                    return AutoFitCapability.RECDMeasurement;
                case RemCapability.CalibrationMeasurement:
                case RemCapability.CalibrationSpeechMd:
                case RemCapability.CalibrationTube:
                    return AutoFitCapability.CalibrationMeasurement;
                case RemCapability.MpoLimiterEnabled:
                    return AutoFitCapability.MpoEnabled;
                case RemCapability.ProbeGuide:
                    return AutoFitCapability.ProbeGuide;
                case RemCapability.TestBoxSimultaneousBinauralMeasurement:
                    return AutoFitCapability.TestBoxSimultaneousBinauralMeasurement;
                case RemCapability.MaxSoundLevel:
                    return AutoFitCapability.MaxSPL;
                case RemCapability.Mpo:
                    return AutoFitCapability.MPOMeasurement;
                case RemCapability.SetCustomTargetCurve:
                    return AutoFitCapability.SetTargetCurve;
                default:
                    throw new NotSupportedException();
            }
        }
    }
}
