using Syrora.AudiologyService;

namespace Galmeria.Phoenix.BusinessLogic.SettingsValidationEngine
{
    /// <summary>
    /// Checks the trimmers of a fitting session against what the instrument allows.
    /// </summary>
    public interface ISettingsValidationEngine
    {
        /// <summary>
        /// Prescribes the session again when it holds trimmers that are invalid for the instrument.
        /// </summary>
        void PrescribeSessionIfInvalidTrimmersArePresent(SessionData sessionData);

        /// <summary>
        /// Aligns the trimmer grid with the gain curve; true when the session was changed.
        /// </summary>
        bool EnforceAlignmentOfTrimmerGridAndGainCurve(SessionData sessionData);
    }

    /// <summary>
    /// Checks that the settings of both sides of a binaural fitting go together.
    /// </summary>
    public interface IBinauralSettingsValidationEngine
    {
        BinauralSettingsType[] ValidateBinauralSettings(SessionData data);

        string[] GetIncompatibleBinauralTrimmers(SessionData data);

        string[] GetIncompatibleBinauralMatrixTrimmers(SessionData data);

        void FixIncompatibleBinauralTrimmers(SessionData data, string[] trimmersToFix, StrictSide side);
    }

    /// <summary>
    /// Checks the local controls (buttons, volume control) of a session; true when it changed them.
    /// </summary>
    public interface IValidateLocalControls
    {
        bool Validate(SessionData sessionData);
    }
}
