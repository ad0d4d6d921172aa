/*
 * Creates an InputAcousticsTransformationSimulationBlock from settings cast with as, which yields
 * null for settings of another type.
 */
using System.Numerics;
namespace Syrora.MpHal.DeviceSimulationEngine.SimulationBlocks
{
    /// <inheritdoc />
    internal class InputAcousticsTransformationSimulationBlockFactory : SimulationBlockFactoryBase<InputAcousticsTransformationSettings>
    {
        public override ISimulationBlock Create(Settings settings)
        {
            return new InputAcousticsTransformationSimulationBlock(settings as InputAcousticsTransformationSettings);
        }
    }
}
