/*
 * Sampling types with implicit values 0 to 6.
 */
namespace Syrora.OneApp.Module.HearingFitness.Storage.Contracts.Counter;

public enum SamplingType
{
    Daily,
    Monthly,
    Fitting,
    Weekly,
    SamplingCounter,
    Session,
    Inbetween,
    /// <summary>
    /// Alias with Session's value 5, so the two compare equal.
    /// </summary>
    Past = Session
}
