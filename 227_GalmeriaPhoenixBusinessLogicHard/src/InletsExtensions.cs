/*
 * Converts simulation inlets to the hardware form by converting the front and rear parts, each
 * through its own ToHalType.
 */
using Syrora.MpHal.DeviceSimulationManager;

namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade
{
    internal static class InletsExtensions
    {
        internal static Inlets ToHalType(
            this global::Galmeria.Phoenix.BusinessLogic.DeviceSimulation.Inlets inlets)
        {
            return new Inlets
                       {
                           Front = inlets.Front.ToHalType(),
                           Rear = inlets.Rear.ToHalType()
                       };
        }
    }
}
