/*
 * Builds a DspMpoSimulationBlock, passing null settings when they are not DspMpoSettings.
 */
using System.Numerics;

namespace Syrora.MpHal.DeviceSimulationEngine.SimulationBlocks
{
    internal class DspMpoSimulationBlockFactory : SimulationBlockFactoryBase<DspMpoSettings>
    {
        public override ISimulationBlock Create(Settings settings)
        {
            return new DspMpoSimulationBlock(settings as DspMpoSettings);
        }
    }
}
