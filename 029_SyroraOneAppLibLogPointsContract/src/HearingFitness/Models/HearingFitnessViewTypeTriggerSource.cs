/*
 * Source of a view type change, passed to LogViewTypeEvent.
 */
namespace Syrora.OneApp.Lib.LogPoints.Contracts.Features.HearingFitness.Models;

public enum HearingFitnessViewTypeTriggerSource
{
    EnteringHF,
    Tap,
    Swipe,
}
