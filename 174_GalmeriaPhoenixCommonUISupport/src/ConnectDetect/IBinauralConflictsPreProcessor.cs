/*
 * Groups a session's binaural conflicts into a GroupedConflicts result, based on the binaural
 * settings types it is given.
 */
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.DetectConnectManager;
using Syrora.AudiologyService; // BinauralSettingsType

namespace Galmeria.Phoenix.CommonUI.Support.ConnectDetect
{
    public interface IBinauralConflictsPreProcessor
    {
        GroupedConflicts GroupConflicts(string sessionId, BinauralSettingsType[] binauralSettingsType);
    }
}
