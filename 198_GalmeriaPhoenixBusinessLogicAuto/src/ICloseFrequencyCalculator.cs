/*
 * Declares a contract that computes a close frequency, as a double, from an instrument
 * configuration.
 */
namespace Galmeria.Phoenix.BusinessLogic.AutoFitEngine
{
    public interface ICloseFrequencyCalculator
    {
        double CalculateCloseFrequency(HipcConfiguration instrumentKey);
    }
}
