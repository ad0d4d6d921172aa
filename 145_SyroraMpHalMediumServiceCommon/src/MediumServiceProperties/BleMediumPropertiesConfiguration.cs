/*
 * Builds the property set a BLE programming medium reports; each entry pairs a name with a value
 * type, a default value and a flag, and the caller supplies only the medium type string. Detection
 * and normal use get the same list, because the detection method forwards to the full one.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Syrora.MpHal.MediumService.Common.MediumServiceProperties
{
    internal static class BleMediumPropertiesConfiguration
    {
        public static IReadOnlyCollection<MediumProperty> GetDetectionMediumProperties(string mediumType)
        {
            return GetMediumProperties(mediumType);
        }

        public static IReadOnlyCollection<MediumProperty> GetMediumProperties(string mediumType)
        {
            System.Collections.Generic.List<MediumProperty> mediumProperties = new System.Collections.Generic.List<MediumProperty>();

            mediumProperties.Add(new MediumProperty("ProgrammingMediumType", typeof(string), mediumType, true));
            mediumProperties.Add(new MediumProperty("Protocol", typeof(string), "BLE", true));
            // SerialNumber has no default value here; only its name and its string type are fixed.
            mediumProperties.Add(new MediumProperty("SerialNumber", typeof(string), null, false));
            mediumProperties.Add(new MediumProperty("MaximumTxPacketSize", typeof(int), 512, true));
            mediumProperties.Add(new MediumProperty("MaximumRxPacketSize", typeof(int), 512, true));
            mediumProperties.Add(new MediumProperty("MaxConnectionsWhileDetecting", typeof(int), 1, false));
            mediumProperties.Add(new MediumProperty("DetectionTimeout", typeof(int), 20000, false));
            mediumProperties.Add(new MediumProperty("SupportsWired", typeof(bool), false, true));
            mediumProperties.Add(new MediumProperty("SupportsWireless", typeof(bool), true, true));
            mediumProperties.Add(new MediumProperty("SupportsLeAudio", typeof(bool), false, false));

            // A new list is built and wrapped on every call, so callers never share one
            // collection, and no one can change it through the returned interface.
            return new ReadOnlyCollection<MediumProperty>(mediumProperties);
        }
    }
}
