/*
 * Maps the output signal unit in both directions between the business-logic simulation enum and
 * the hardware enum. SoundPressureLevel on one side pairs with GainAtTm1 on the other, while
 * VoltageAfterHa keeps its name. Unlisted values return null instead of throwing.
 */
using Syrora.MpHal.DeviceSimulationManager;

namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade
{
    internal static class OutputSignalUnitExtensions
    {
        internal static OutputSignalUnit? ToHalType(
            this global::Galmeria.Phoenix.BusinessLogic.DeviceSimulation.OutputSignalUnit outputSignalUnit)
        {
            switch (outputSignalUnit)
            {
                case global::Galmeria.Phoenix.BusinessLogic.DeviceSimulation.OutputSignalUnit.SoundPressureLevel:
                    // The one renamed pair; the reverse method maps GainAtTm1 back, so a round
                    // trip returns the starting value.
                    return OutputSignalUnit.GainAtTm1;

                    case global::Galmeria.Phoenix.BusinessLogic.DeviceSimulation.OutputSignalUnit.VoltageAfterHa:
                    return OutputSignalUnit.VoltageAfterHa;

                default:
                    // SpectrumWithUnitExtensions reads .Value on this result, so there any other
                    // unit throws InvalidOperationException.
                    return null;
            }
        }

        internal static global::Galmeria.Phoenix.BusinessLogic.DeviceSimulation.OutputSignalUnit? ToPhoenixType(
            this Syrora.MpHal.DeviceSimulationManager.OutputSignalUnit outputSignalUnit)
        {
            switch (outputSignalUnit)
            {
                case Syrora.MpHal.DeviceSimulationManager.OutputSignalUnit.GainAtTm1:
                    return global::Galmeria.Phoenix.BusinessLogic.DeviceSimulation.OutputSignalUnit.SoundPressureLevel;

                case Syrora.MpHal.DeviceSimulationManager.OutputSignalUnit.VoltageAfterHa:
                    return global::Galmeria.Phoenix.BusinessLogic.DeviceSimulation.OutputSignalUnit.VoltageAfterHa;

                default:
                    return null;
            }
        }
    }
}
