/*
 * Maps the simulation spectrum signal type to the hardware one: White and Pink keep their names,
 * and any other value returns null rather than throwing, leaving the caller to handle it.
 */
using Syrora.MpHal.DeviceSimulationManager;

namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade
{
    internal static class SpectrumSignalTypeExtensions
    {
        internal static SpectrumSignalType? ToHalType(
            this global::Galmeria.Phoenix.BusinessLogic.DeviceSimulation.SpectrumSignalType spectrumSignalType)
        {
            switch (spectrumSignalType)
            {
                case global::Galmeria.Phoenix.BusinessLogic.DeviceSimulation.SpectrumSignalType.White:
                    return SpectrumSignalType.White;

                case global::Galmeria.Phoenix.BusinessLogic.DeviceSimulation.SpectrumSignalType.Pink:
                    return SpectrumSignalType.Pink;

                default:
                    return null;
            }
        }
    }
}
