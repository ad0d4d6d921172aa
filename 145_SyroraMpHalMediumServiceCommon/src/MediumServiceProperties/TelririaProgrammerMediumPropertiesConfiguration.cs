/*
 * Supplies the property set for the TelririaProgrammer medium through static getters rather than
 * methods, so the medium type is fixed instead of passed in. The entries match the BLE list,
 * except that DetectionTimeout carries true as its fourth argument and there is no SupportsLeAudio
 * entry.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Syrora.MpHal.MediumService.Common.MediumServiceProperties
{
    internal static class TelririaProgrammerMediumPropertiesConfiguration
    {
        public static IReadOnlyCollection<MediumProperty> GetDetectionMediumProperties
        {
            get
            {
                // Detection reuses the full getter, so each read of either property builds a new
                // list.
                return GetMediumProperties;
            }
        }

        public static IReadOnlyCollection<MediumProperty> GetMediumProperties
        {
            get
            {
                List<MediumProperty> mediumProperties = new List<MediumProperty>();

                mediumProperties.Add(new MediumProperty("ProgrammingMediumType", typeof(string), "TelririaProgrammer", true));
                mediumProperties.Add(new MediumProperty("Protocol", typeof(string), "BLE", true));
                mediumProperties.Add(new MediumProperty("SerialNumber", typeof(string), null, false));
                mediumProperties.Add(new MediumProperty("MaximumTxPacketSize", typeof(int), 512, true));
                mediumProperties.Add(new MediumProperty("MaximumRxPacketSize", typeof(int), 512, true));
                mediumProperties.Add(new MediumProperty("MaxConnectionsWhileDetecting", typeof(int), 1, false));
                mediumProperties.Add(new MediumProperty("DetectionTimeout", typeof(int), 20000, true));
                mediumProperties.Add(new MediumProperty("SupportsWired", typeof(bool), false, true));
                mediumProperties.Add(new MediumProperty("SupportsWireless", typeof(bool), true, true));

                // The read-only wrapper blocks changes through the returned interface.
                return new ReadOnlyCollection<MediumProperty>(mediumProperties);
            }
        }
    }
}
