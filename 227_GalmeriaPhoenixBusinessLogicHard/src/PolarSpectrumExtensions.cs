/*
 * Converts a simulation polar spectrum to the hardware form by assigning its frequencies,
 * magnitude and phase directly, with no conversion or length check.
 */
using Syrora.MpHal.DeviceSimulationManager;

namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade
{
    internal static class PolarSpectrumExtensions
    {
        internal static PolarSpectrum ToHalType(
            this global::Galmeria.Phoenix.BusinessLogic.DeviceSimulation.PolarSpectrum polarSpectrum)
        {
            return new PolarSpectrum
                       {
                           Frequencies = polarSpectrum.Frequencies,
                           Magnitude = polarSpectrum.Magnitude,
                           Phase = polarSpectrum.Phase
                       };
        }
    }
}
