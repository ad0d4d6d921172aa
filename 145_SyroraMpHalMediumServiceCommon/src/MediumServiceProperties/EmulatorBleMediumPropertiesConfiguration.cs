/*
 * Builds the property set for an emulated BLE medium with the same names, types and values as the
 * real BLE list, but with the fourth argument false on every entry. It has no
 * MaxConnectionsWhileDetecting or SupportsLeAudio entries, and the detection call returns the same
 * list as the full one.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Syrora.MpHal.MediumService.Common.MediumServiceProperties
{
    internal static class EmulatorBleMediumPropertiesConfiguration
    {
        public static IReadOnlyCollection<MediumProperty> GetDetectionMediumProperties(string mediumType)
        {
            return GetMediumProperties(mediumType);
        }

        public static IReadOnlyCollection<MediumProperty> GetMediumProperties(string mediumType)
        {
            List<MediumProperty> mediumProperties = new List<MediumProperty>();

            mediumProperties.Add(new MediumProperty("ProgrammingMediumType", typeof(string), mediumType, false));
            mediumProperties.Add(new MediumProperty("Protocol", typeof(string), "BLE", false));
            mediumProperties.Add(new MediumProperty("SerialNumber", typeof(string), null, false));
            mediumProperties.Add(new MediumProperty("MaximumTxPacketSize", typeof(int), 512, false));
            mediumProperties.Add(new MediumProperty("MaximumRxPacketSize", typeof(int), 512, false));
            mediumProperties.Add(new MediumProperty("DetectionTimeout", typeof(int), 20000, false));
            mediumProperties.Add(new MediumProperty("SupportsWired", typeof(bool), false, false));
            mediumProperties.Add(new MediumProperty("SupportsWireless", typeof(bool), true, false));

            // Each call returns a fresh read-only wrapper over a new list.
            return new ReadOnlyCollection<MediumProperty>(mediumProperties);
        }
    }
}
