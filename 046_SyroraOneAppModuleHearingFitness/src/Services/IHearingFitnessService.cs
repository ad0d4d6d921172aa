namespace Syrora.OneApp.Module.HearingFitness.Core;

/// <summary>
/// A service the hearing fitness flow starts when the module is entered.
/// </summary>
public interface IHearingFitnessService
{
    void Start();

    void Stop();
}
