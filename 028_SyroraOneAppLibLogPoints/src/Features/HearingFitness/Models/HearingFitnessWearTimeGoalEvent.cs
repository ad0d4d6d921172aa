/*
 * Anonymous-data analytics event recording a change of the daily hearing-fitness wear-time goal.
 * The constructor turns the previous and current goals from UnsignedDouble into plain doubles. A
 * missing previous goal is kept as null.
 */
using Syrora.OneApp.Lib.User.Contracts.Consent;
using Syrora.OneApp.Lib.InternalFramework.Numbers;
using Syrora.OneApp.Lib.LogPoints.Core.BaseEvents;
using Galmeria.DataDriven.Analytics.Base;

namespace Syrora.OneApp.Lib.LogPoints.Features.HearingFitness.Models;

[GodzillaDataDictionary(ValidFrom = "23H2", DataSensitivity = Sensitivity.None, Purpose = "App performance monitoring")]
internal sealed class HearingFitnessWearTimeGoalEvent : AnonymousDataEvent
{
    public HearingFitnessWearTimeGoalEvent(IAnonymousConsentDefinition consentDefinition, UnsignedDouble previousDailyGoal, UnsignedDouble currentDailyGoal) :
        base(global::Syrora.OneApp.Lib.LogPoints.Core.BaseEvents.EventName.HearingFitnessWearTimeGoal, consentDefinition)
    {
        // Only a non-null previous goal is converted, so a first-time goal leaves
        // PreviousDailyGoal null.
        if (previousDailyGoal is not null)
        {
            PreviousDailyGoal = (double)previousDailyGoal;
        }

        // The current goal is always converted, which keeps CurrentDailyGoal non-nullable, unlike
        // the previous goal.
        CurrentDailyGoal = (double)currentDailyGoal;
    }

    [GodzillaDataDictionary(ValidFrom = "23H2", DataSensitivity = Sensitivity.None, Purpose = "Previous daily goal", Comment = "Only present if perious goal was set")]
    public double? PreviousDailyGoal { get; }

    [GodzillaDataDictionary(ValidFrom = "23H2", DataSensitivity = Sensitivity.None, Purpose = "New daily goal", Comment = "Should be in full hours e.g.: 6")]
    public double CurrentDailyGoal { get; }
}
