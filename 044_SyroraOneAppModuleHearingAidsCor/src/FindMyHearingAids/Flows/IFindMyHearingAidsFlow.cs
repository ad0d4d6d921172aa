/*
 * Contract for the find-my-hearing-aids flow: a support check, a start that takes the anyHiPaired
 * flag, and back, learn-more and finish steps.
 */
namespace Syrora.OneApp.Module.HearingAids.Core.FindMyHearingAids.Flows;

public interface IFindMyHearingAidsFlow
{
    bool IsSupported();

    Task StartAsync(bool anyHiPaired);

    Task GoBackAsync();

    Task ShowLearnMoreAsync();

    Task FinishFlow();
}
