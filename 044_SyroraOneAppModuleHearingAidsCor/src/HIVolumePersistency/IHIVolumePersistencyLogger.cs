/*
 * Logs whether persistent volume control is enabled, together with what triggered the change.
 */
using Syrora.OneApp.Lib.LogPoints.Contracts.Features.RemoteControl.Models;

namespace Syrora.OneApp.Module.HearingAids.Core.HIVolumePersistency;

public interface IHIVolumePersistencyLogger
{
    void SendLog(bool isEnabled, PersistentVolumeControlChangedTriggeredBy triggerSource);
}
