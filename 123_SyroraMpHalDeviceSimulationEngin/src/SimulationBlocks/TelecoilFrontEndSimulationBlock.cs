/*
 * A front-end block built from telecoil settings, which adds nothing to FrontEndSimulationBlock.
 */
namespace Syrora.MpHal.DeviceSimulationEngine.SimulationBlocks
{

    internal class TelecoilFrontEndSimulationBlock : FrontEndSimulationBlock
    {
        internal TelecoilFrontEndSimulationBlock(TelecoilFrontEndSettings settings)
            : base(settings)
        {
        }
    }
}
