/*
 * Four user kinds, as reported by the activity tracker's UserType.
 */
namespace Syrora.OneApp.Module.HearingFitness.Core.Services;

public enum HearingFitnessUserType
{
    NonHfUser,
    NewHfUser,
    ActiveHfUser,
    InactiveHfUser
}
