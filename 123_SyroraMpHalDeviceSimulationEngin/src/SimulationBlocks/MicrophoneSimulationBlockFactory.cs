/*
 * Creates a MicrophoneSimulationBlock; the settings are cast with as, so settings of any other
 * type reach the block as null.
 */
using Syrora.MpHal.DeviceSimulationEngine.SimulationBlocks;

namespace Syrora.MpHal.DeviceSimulationEngine.SimulationBlocks
{

    internal class MicrophoneSimulationBlockFactory : SimulationBlockFactoryBase<MicrophoneSettings>
    {
        public override ISimulationBlock Create(Settings settings)
        {
            return new MicrophoneSimulationBlock(settings as MicrophoneSettings);
        }
    }
} 
