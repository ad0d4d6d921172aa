/*
 * Converts a spectrum with unit in both directions. Frequencies and values are assigned directly,
 * and the unit goes through the OutputSignalUnitExtensions mapping, whose null result is unwrapped
 * with .Value.
 */
using Syrora.MpHal.DeviceSimulationManager;

namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade
{
    internal static class SpectrumWithUnitExtensions
    {
        internal static SpectrumWithUnit ToHalType(
            this global::Galmeria.Phoenix.BusinessLogic.DeviceSimulation.SpectrumWithUnit spectrumWithUnit)
        {
            // A unit other than SoundPressureLevel or VoltageAfterHa maps to null, and .Value on
            // that throws InvalidOperationException before any spectrum is built.
            var unit = spectrumWithUnit.Unit.ToHalType();

            return new SpectrumWithUnit
                       {
                           Frequencies = spectrumWithUnit.Frequencies,
                           Unit = unit.Value,
                           Values = spectrumWithUnit.Values
                       };
        }

        internal static global::Galmeria.Phoenix.BusinessLogic.DeviceSimulation.SpectrumWithUnit ToPhoenixType(
            this SpectrumWithUnit spectrumWithUnit)
        {
            // GainAtTm1 becomes SoundPressureLevel here; any unit the mapping does not list makes
            // .Value throw.
            var unit = spectrumWithUnit.Unit.ToPhoenixType();

            return new global::Galmeria.Phoenix.BusinessLogic.DeviceSimulation.SpectrumWithUnit
                       {
                           Frequencies = spectrumWithUnit.Frequencies,
                           Unit = unit.Value,
                           Values = spectrumWithUnit.Values
                       };
        }
    }
}
