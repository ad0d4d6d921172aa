/*
 * Declares per-session bookkeeping for resolving program incompatibilities: it records, for each
 * side, the programs removed and whether session settings were handled, asks whether the
 * incompatibility is resolved, and clears that state.
 */
namespace Galmeria.Phoenix.BusinessLogic.SelectionEngine
{
    public interface IIncompatibleProgramsHandler
    {
        void SetRemovedIncompatiblePrograms(SessionData sessionData, StrictSide side, ProgramSetup[] removedPrograms);
        void SetSelectSessionSettings(SessionData sessionData, StrictSide side, bool isSelectSessionSettingsHandled);
        void Clear(SessionData sessionData);
        bool IsIncompatibilityResolved(SessionData sessionData);
    }
}
