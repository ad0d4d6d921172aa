/*
 * What caused the persistent volume control setting to change.
 */
namespace Syrora.OneApp.Lib.LogPoints.Contracts.Features.RemoteControl.Models;

public enum PersistentVolumeControlChangedTriggeredBy
{
    App,
    HIPairedWithApp,
    HIRefitted,
}
