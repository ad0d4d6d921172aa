/*
 * Base for block factories: SettingsType reports the settings class given as the generic argument,
 * and each subclass implements Create.
 */
using System;

namespace Syrora.MpHal.DeviceSimulationEngine.SimulationBlocks
{

    internal abstract class SimulationBlockFactoryBase<TSettingsType> : ISimulationBlockFactory
    {
        public abstract ISimulationBlock Create(Settings settings);

        public Type SettingsType => typeof(TSettingsType);
    }
}
