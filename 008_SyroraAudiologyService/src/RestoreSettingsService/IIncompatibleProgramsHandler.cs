using Galmeria.Phoenix;
using Galmeria.Phoenix.BusinessLogic;

namespace Syrora.AudiologyService.RestoreSettingsService
{
    public interface IIncompatibleProgramsHandler
    {
        /// <summary>
        /// Set removed programs on destination instrument.
        /// </summary>
        /// <param name="data">Incompatible programs data.</param>
        /// <param name="side">Side to update.</param>
        /// <param name="removedPrograms">Programs removed during replication.</param>
        void SetRemovedIncompatiblePrograms(IncompatibleProgramsData data, StrictSide side, ProgramSetup[] removedPrograms);

        /// <summary>
        /// Set session data status on destination instrument.
        /// </summary>
        /// <param name="data">Incompatible programs data.</param>
        /// <param name="side">Side to update.</param>
        /// <param name="isSelectSessionSettingsHandled">True if select session settings have been handled during replication.</param> 
        void SetSelectSessionSettings(IncompatibleProgramsData data, StrictSide side, bool isSelectSessionSettingsHandled);

        /// <summary>
        /// Returns whether incompatibilities have been resolved.
        /// </summary>
        bool IsIncompatibilityResolved(IncompatibleProgramsData data, Sideable<InstrumentSelectionData> instrumentSelection);
    }
}
