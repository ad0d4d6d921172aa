using Syrora.MpHal.HIConnectionManager;
using DetectedInstrument = Galmeria.Phoenix.HalDataTypes.DetectedInstrument;
using DetectedFusionJump3Instrument = Galmeria.Phoenix.HalDataTypes.DetectedFusionJump3Instrument;
using DetectedInstrumentBase = Galmeria.Phoenix.HalDataTypes.DetectedInstrumentBase;
using DetectedPartialInstrument = Galmeria.Phoenix.HalDataTypes.DetectedPartialInstrument;

namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade;

/// <summary>
/// Extensions for Detected instrument base conversion.
/// </summary>
internal static class DetectedInstrumentExtensions
{
    /// <summary>
    /// Convert MPHAL detected instrument to phoenix instrument base type.
    /// </summary>
    /// <param name="detectedInstrumentBase">MPHAL detected instrument.</param>
    /// <returns>Phoenix detected instrument.</returns>
    internal static DetectedInstrumentBase ToPhoenixType(this global::Syrora.MpHal.HIConnectionManager.DetectedInstrumentBase detectedInstrumentBase)
    {
        // Only Port is carried over. This overload matches a declared base type, so a derived
        // instance passed as that type loses its extra fields.
        return new()
        {
            Port = detectedInstrumentBase.Port,
        };
    }

    /// <summary>
    /// Convert MPHAL detected instrument to phoenix instrument type.
    /// </summary>
    /// <param name="detectedInstrumentBase">MPHAL detected instrument.</param>
    /// <returns>Phoenix detected instrument.</returns>
    internal static DetectedInstrument ToPhoenixType(this global::Syrora.MpHal.HIConnectionManager.DetectedInstrument detectedInstrumentBase)
    {
        // Port, Version, DetectInformation and RecoverableSettingsFound are copied directly.
        // Overload resolution uses the static type, so the variable must be typed as
        // DetectedInstrument to reach this method.
        return new()
        {
            Port = detectedInstrumentBase.Port,
            Version = detectedInstrumentBase.Version,
            DetectInformation  = detectedInstrumentBase.DetectInformation,
            RecoverableSettingsFound = detectedInstrumentBase.RecoverableSettingsFound,
        };
    }

    /// <summary>
    /// Convert MPHAL detected instrument to phoenix instrument type.
    /// </summary>
    /// <param name="detectedInstrumentBase">MPHAL detected instrument.</param>
    /// <returns>Phoenix detected instrument.</returns>
    internal static DetectedPartialInstrument ToPhoenixType(this global::Syrora.MpHal.HIConnectionManager.DetectedPartialInstrument detectedInstrumentBase)
    {
        // A partial instrument carries only Port and UpdateId. No detection data is copied here.
        return new()
        {
            Port = detectedInstrumentBase.Port,
            UpdateId = detectedInstrumentBase.UpdateId
        };
    }

    /// <summary>
    /// Convert MPHAL detected instrument to phoenix instrument type.
    /// </summary>
    /// <param name="detectedInstrumentBase">MPHAL detected instrument.</param>
    /// <returns>Phoenix detected instrument.</returns>
    internal static DetectedFusionJump3Instrument ToPhoenixType(this global::Syrora.MpHal.HIConnectionManager.DetectedFusionJump3Instrument detectedInstrumentBase)
    {
        // Every identification member is copied one-to-one, with no conversion or range checks. A
        // member added to either type must be added here, or it will be left at its default value.
        return new()
        {
            Port = detectedInstrumentBase.Port,
            Chip = detectedInstrumentBase.Chip,
            CoreReference = detectedInstrumentBase.CoreReference,
            CoreRevision = detectedInstrumentBase.CoreRevision,
            CoreTarget = detectedInstrumentBase.CoreTarget,
            CoreVersion = detectedInstrumentBase.CoreVersion,
            CountryOfManufacturing = detectedInstrumentBase.CountryOfManufacturing,
            FamilyIdB0 = detectedInstrumentBase.FamilyIdB0,
            FamilyIdB1 = detectedInstrumentBase.FamilyIdB1,
            ManufacturerId = detectedInstrumentBase.ManufacturerId,
            Options = detectedInstrumentBase.Options,
            Serial = detectedInstrumentBase.Serial,
            Side = detectedInstrumentBase.Side,
            StyleId = detectedInstrumentBase.StyleId,
            YearOfManufacturing = detectedInstrumentBase.YearOfManufacturing
        };
    }
}
