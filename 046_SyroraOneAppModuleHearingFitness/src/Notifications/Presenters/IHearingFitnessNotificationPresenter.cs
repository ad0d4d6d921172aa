namespace Syrora.OneApp.Module.HearingFitness.Core.Notifications.Presenters;

/// <summary>
/// One hearing fitness notification; the hub asks each presenter to show itself when its conditions are met.
/// </summary>
public interface IHearingFitnessNotificationPresenter
{
    bool CountersSyncNeeded { get; }

    Task PresentIfNeeded();
}
