namespace Syrora.OneApp.Module.HearingFitness.Core.Notifications.Services;

public sealed partial class HearingFitnessNotificationsHub
{
    /// <summary>
    /// True when the local time of day lies in the notification window, both ends included.
    /// </summary>
    private bool IsBetweenTimeConstraints()
    {
        var timeOfDay = _dateTimeProvider.GetCurrent().TimeOfDay;
        return timeOfDay >= _timeConstraint.From && timeOfDay <= _timeConstraint.To;
    }
}
