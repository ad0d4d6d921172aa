/*
 * Navigation entry points for the More menu, each returning a Task, plus showroom and
 * hearing-fitness flags.
 */
using System;
using System.Threading.Tasks;

namespace Syrora.OneApp.Module.Startup.Core.MenuMore;

public interface IMenuMoreFlow
{
    Task GoToRemoteAssistanceAsync();

    Task GoToHelpAndSupportAsync();

    Task GoToMyProfileAsync();

    Task GoToAppInfoAsync();

    Task GoToInAppNotificationsAsync();

    Task GoToNotificationsManagementAsync();

    Task GoToHearingFitnessAsync();

    Task GoToShowroomAsync();

    /// <summary>
    /// Plain value with no change notification, unlike the observable hearing-fitness flag.
    /// </summary>
    bool IsShowroomEnabled { get; }

    IObservable<bool> IsHearingFitnessSupported { get; }
}
