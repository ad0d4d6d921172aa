/*
 * Lists six hearing aid states and a monitor that exposes a bindable model, with calls to start
 * and stop monitoring.
 */
namespace Syrora.OneApp.Module.HearingAids.Core.HearingAids.Overview;

public enum HiState
{
    Unpaired,
    Disconnected,
    Incompatible,
    Activated,
    Charging,
    FullyCharged
}

public interface IHearingAidsStatusMonitor
{
    HearingAidsBindable HearingAidsBindable { get; }

    void StartMonitoring();

    void StopMonitoring();
}
