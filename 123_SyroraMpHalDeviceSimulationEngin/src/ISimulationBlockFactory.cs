using System;

namespace Syrora.MpHal.DeviceSimulationEngine
{
    /// <summary>
    /// Creates the simulation block for one settings type.
    /// </summary>
    internal interface ISimulationBlockFactory
    {
        /// <summary>The <see cref="Settings"/> subtype whose blocks this factory creates.</summary>
        Type SettingsType { get; }

        ISimulationBlock Create(Settings settings);
    }
}
