namespace Syrora.OneApp.Lib.LogPoints.Contracts.Features.HearingFitness.Models;

/// <summary>
/// The hearing fitness section an event comes from; logged by member name.
/// </summary>
public enum HFSection
{
    WearingTime,
    ConversationActivity
}
