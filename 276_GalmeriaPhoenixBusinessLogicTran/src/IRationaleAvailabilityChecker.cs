using Galmeria.Phoenix;

namespace Galmeria.Phoenix.BusinessLogic.TransferSettingsEngine
{
    /// <summary>
    /// Provides information about available rationales in a given instrument configuration.
    /// </summary>
    public interface IRationaleAvailabilityChecker
    {
        /// <summary>
        /// Resolves the rationale of one program within the selected instrument.
        /// </summary>
        string GetProgramRationaleName(InstrumentSelectionData selectionData, ProgramId programId);

        /// <summary>
        /// Returns all rationale names the instrument configuration offers, for checking
        /// availability.
        /// </summary>
        string[] GetAvailableInstrumentRationales(HipcConfiguration instrumentKey);
    }
}
