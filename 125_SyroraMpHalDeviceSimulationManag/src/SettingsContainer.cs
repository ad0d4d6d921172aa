/*
 * Wraps a Settings array in a data contract so the whole array serializes as one member named
 * Array.
 */
using System.Runtime.Serialization;
using Syrora.MpHal.DeviceSimulationEngine;

#nullable enable
namespace Syrora.MpHal.DeviceSimulationManager
{
    [DataContract]
    internal class SettingsContainer
    {
        [DataMember]
        public Settings[] Array { get; private set; }

        public SettingsContainer(Settings[] settingsArray)
        {
            // Keeps the given reference without copying or checking it for null.
            Array = settingsArray;
        }
    }
}
