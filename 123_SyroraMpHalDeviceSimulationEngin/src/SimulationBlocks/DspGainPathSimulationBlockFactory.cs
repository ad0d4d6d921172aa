/*
 * Builds a DspGainPathSimulationBlock from a DspGainPathSettings configuration.
 */
using System.Numerics;
using Syrora.MpHal.DeviceSimulationEngine.SimulationBlocks.DspGainPath;

namespace Syrora.MpHal.DeviceSimulationEngine.SimulationBlocks
{
    /// <summary>
    /// Simulates the gain path
    /// </summary>
    internal class DspGainPathSimulationBlockFactory : SimulationBlockFactoryBase<DspGainPathSettings>
    {
        /// <inheritdoc />
        public override ISimulationBlock Create(Settings settings)
        {
            // The as cast passes null to the block when the settings have another type.
            return new DspGainPathSimulationBlock(settings as DspGainPathSettings);
        }
    }
}
