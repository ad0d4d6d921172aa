/*
 * Computes a per-side correction spectrum, with the input level defaulting to 65, computes
 * simulated gain, and checks whether a correction is valid.
 */
namespace Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.AutoFit
{
    public interface IAutoFitCalculator
    {
        Spectrum CalculateCorrection(SessionData session, StrictSide side, int inputLevel = 65);
        PhaseSpectrum CalculateSimulatedGain(SessionData session, StrictSide side, int inputLevel);
        bool IsCorrectionValid(Spectrum correction);
    }
}
