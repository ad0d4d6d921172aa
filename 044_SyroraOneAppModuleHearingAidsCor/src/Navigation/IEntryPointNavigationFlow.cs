/*
 * Navigation entry points for the hearing aids module: find-my-hearing-aids, details, tap control,
 * settings, battery notifications, pairing and pairing new aids, plus back steps, one of them
 * specific to leaving find-my-hearing-aids. Several of them take the anyHiPaired flag.
 */
using Syrora.OneApp.Module.Contracts.PairingFlow;

namespace Syrora.OneApp.Module.HearingAids.Core.Navigation;

public interface IEntryPointNavigationFlow
{
    bool IsFindMyHearingAidsSupported();

    Task GoToFindMyHearingAids(bool anyHiPaired);

    Task GoToHearingAidDetails(bool anyHiPaired);

    Task GoToHearingAidTapControlSettings();

    Task GoToHearingAidSettings();

    Task GoToBatteryNotificationSettings(bool anyHiPaired);

    /// <summary>
    /// The callbacks are optional and default to null.
    /// </summary>
    Task GoToPairingFlow(PairingFlowCallbacks? callbacks = null);

    Task GoBack();

    Task GoToPairNewHearingAids(bool anyHiPaired);

    Task GoBackFromFmha();
}
