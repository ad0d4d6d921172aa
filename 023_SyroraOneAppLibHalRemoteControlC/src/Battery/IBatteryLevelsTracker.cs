using Syrora.OneApp.Lib.Hal.Session.Contracts;

namespace Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Battery;

/// <summary>
/// A list of observable battery levels, wrapped in a HiData for validity checks.
/// The list is shared with the App, such that any validity updates will affect all Apps.
/// The sides between the users may differ. Some aids support left and right battery levels,
/// while other aids only support a single level for both sides.
/// </summary>
public interface IBatteryLevelsTracker
: IObservable<HiData<BatteryLevel>>
{
    /// <summary>
    /// The current battery level, wrapped in a HiData for validity checks.
    /// </summary>
    HiData<BatteryLevel> CurrentLevels { get; }
}
