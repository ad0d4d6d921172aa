/*
 * Maps deserialized watch intents to the request records the handlers take, copying fields and
 * marking program and mute requests with RequestSource.Wearable.
 */
using Syrora.OneApp.Lib.WatchIntegration.Contracts;
using Syrora.OneApp.Lib.WatchIntegration.Contracts.Volume;
using Syrora.OneApp.Module.WatchIntegration.Core.Logs;
using Syrora.OneApp.Module.WatchIntegration.Core.Program;
using Syrora.OneApp.Module.WatchIntegration.Core.Volume;

namespace Syrora.OneApp.Module.WatchIntegration.Core.WatchIntents
{
    internal static class WatchIntentExtensions
    {
        internal static ChangeProgramRequest ToChangeProgramRequest(this ChangeProgramWatchIntent watchIntent)
        {
            // A non-numeric or null id, e.g. "abc", fails to parse and yields a request with a
            // null ProgramId, which ChangeProgramWatchIntentHandler logs and drops; "3" yields 3.
            var programIdParsed = int.TryParse(watchIntent.ProgramId, out var programId);
            if (!programIdParsed)
            {
                return new ChangeProgramRequest(null, RequestSource.Wearable);
            }

            return new ChangeProgramRequest(programId, RequestSource.Wearable);
        }

        internal static ChangeVolumeRequest ToChangeVolumeRequest(this ChangeVolumeWatchIntent watchIntent)
        {
            // Fields are copied unchanged; unlike the mute request, no RequestSource is given.
            return new ChangeVolumeRequest(
                watchIntent.ProgramId,
                watchIntent.VolumeSource,
                watchIntent.Side,
                watchIntent.NewVolume
            );
        }

        internal static ChangeMuteRequest ToChangeMuteRequest(this ChangeMuteWatchIntent watchIntent)
        {
            // The watch's IsMuted flag, read from the JSON key newValue, becomes the request's
            // mute value, marked as coming from the wearable.
            return new ChangeMuteRequest(
                watchIntent.ProgramId,
                watchIntent.VolumeSource,
                watchIntent.Side,
                watchIntent.IsMuted,
                RequestSource.Wearable
            );
        }

        internal static ChangeSoundBoosterRequest ToChangeSoundBoosterRequest(this ChangeSoundBoosterWatchIntent watchIntent)
        {
            return new ChangeSoundBoosterRequest(watchIntent.IsEnabled);
        }

        internal static AddLogRequest ToAddLogRequest(this AddLogIntent watchIntent)
        {
            // Message and level pass through unchanged to the log handler.
            return new AddLogRequest(watchIntent.Message, watchIntent.Level);
        }
    }
}
