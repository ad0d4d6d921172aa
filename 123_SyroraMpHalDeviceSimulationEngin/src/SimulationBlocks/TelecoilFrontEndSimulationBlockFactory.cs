/*
 * Creates a TelecoilFrontEndSimulationBlock; the settings are cast with as, so settings of any
 * other type reach the block as null.
 */
using Syrora.MpHal.DeviceSimulationEngine.SimulationBlocks;

namespace Syrora.MpHal.DeviceSimulationEngine.SimulationBlocks
{

    internal class TelecoilFrontEndSimulationBlockFactory : SimulationBlockFactoryBase<TelecoilFrontEndSettings>
    {
        public override ISimulationBlock Create(Settings settings)
        {
            return new TelecoilFrontEndSimulationBlock(settings as TelecoilFrontEndSettings);
        }
    }
}
