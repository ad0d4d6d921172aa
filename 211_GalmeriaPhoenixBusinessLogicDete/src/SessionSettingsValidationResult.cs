/*
 * Carries the outcome of a settings check: which binaural settings types conflict and whether the
 * session data was modified. Both values are fixed at construction, and the list reference is
 * stored as given.
 */
using Syrora.AudiologyService;
using System.Collections.Generic;

namespace Galmeria.Phoenix.BusinessLogic.DetectConnectManager
{
    internal class SessionSettingsValidationResult
    {
        public List<BinauralSettingsType> BinauralConflicts { get; }

        public bool SessionModified { get; }

        public SessionSettingsValidationResult(List<BinauralSettingsType> binauralSettingsType, bool sessionModified)
        {
            BinauralConflicts = binauralSettingsType;
            SessionModified = sessionModified;
        }
    }
}
