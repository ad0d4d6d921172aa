/*
 * Runs as a background task that hands off to the hearing fitness notification hub's
 * PresentIfNeeded, leaving the decision about what to present to the hub. The Id string is fixed,
 * and ShouldBeExecuted is always true, so the task never opts out of running.
 */
using Syrora.OneApp.Lib.MobileDevice.Contracts.Background;
using Syrora.OneApp.Module.HearingFitness.Core.Notifications.Services;

namespace Syrora.OneApp.Module.HearingFitness.Core.Notifications;

public class HearingFitnessNotificationHubBackgroundTask : IBackgroundTask
{
    private readonly IHearingFitnessNotificationHub _hearingFitnessNotificationHub;

    public HearingFitnessNotificationHubBackgroundTask(
        IHearingFitnessNotificationHub hearingFitnessNotificationHub)
    {
        _hearingFitnessNotificationHub = hearingFitnessNotificationHub;
    }

    public BackgroundTaskId Id => new BackgroundTaskId("HearingFitnessNotificationHub_BackgroundTask");
    public bool ShouldBeExecuted => true;

    public async Task Run()
    {
        await _hearingFitnessNotificationHub.PresentIfNeeded();
    }
}
