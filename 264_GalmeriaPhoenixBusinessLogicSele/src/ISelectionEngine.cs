/*
 * Declares copying one side's instrument configuration between sessions, with binaural
 * synchronization on by default, and correcting an instrument's merged acoustics.
 */
using Galmeria.Phoenix;

namespace Galmeria.Phoenix.BusinessLogic.SelectionEngine
{
    public interface ISelectionEngine
    {
        bool CopyInstrumentConfiguration(SessionData sourceSession, SessionData destinationSession, StrictSide side, bool performBinauralSynchronization = true);
        void ResolveIncorrectlyMergedAcoustics(HipcConfiguration instrument);
    }
}
