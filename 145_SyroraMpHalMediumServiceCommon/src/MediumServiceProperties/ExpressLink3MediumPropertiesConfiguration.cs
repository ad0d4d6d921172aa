/*
 * Holds two fixed property tables for the "ExpressLink3" medium: one for detection and one for
 * normal use. Each getter builds a new list of new MediumProperty objects on every access, so
 * changing an item a caller got never affects a later call. The two tables differ only in
 * ProgrammingSpeed, 42000 for detection and 69000 otherwise. MediumPropertiesConfigurationProvider
 * returns them for the exact name "ExpressLink3".
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Syrora.MpHal.MediumService.Common.MediumServiceProperties
{
    static class ExpressLink3MediumPropertiesConfiguration
    {
        /// <summary>
        /// SerialNumber starts as null. Type.GetType("System.String") resolves to the same type as
        /// typeof(string), so it is typed like the other string entries.
        /// </summary>
        public static IReadOnlyCollection<MediumProperty> DetectionMediumProperties => new ReadOnlyCollection<MediumProperty>(new List<MediumProperty>
        {
            new MediumProperty("ProgrammingMediumType", typeof (string), "ExpressLink3"),
            new MediumProperty("Protocol", typeof (string), "PIF2"),
            new MediumProperty("ProgrammingSpeed", typeof (int), 42000),
            new MediumProperty("SerialNumber", Type.GetType("System.String"), null),
            new MediumProperty("MaximumTxPacketSize", typeof (int), 500),
            new MediumProperty("MaximumRxPacketSize", typeof (int), 320),
            new MediumProperty("I2CTimeout", typeof (int), 1800),
            new MediumProperty("SupportsWired", typeof (bool), true),
            new MediumProperty("SupportsWireless", typeof (bool), false)
        });

        /// <summary>
        /// Same nine entries as the detection table except ProgrammingSpeed, which is 69000 instead
        /// of 42000.
        /// </summary>
        public static IReadOnlyCollection<MediumProperty> MediumProperties => new ReadOnlyCollection<MediumProperty>(new List<MediumProperty>
        {
            new MediumProperty("ProgrammingMediumType", typeof (string), "ExpressLink3"),
            new MediumProperty("Protocol", typeof (string), "PIF2"),
            new MediumProperty("ProgrammingSpeed", typeof (int), 69000),
            new MediumProperty("SerialNumber", Type.GetType("System.String"), null),
            new MediumProperty("MaximumTxPacketSize", typeof (int), 500),
            new MediumProperty("MaximumRxPacketSize", typeof (int), 320),
            new MediumProperty("I2CTimeout", typeof (int), 1800),
            new MediumProperty("SupportsWired", typeof (bool), true),
            new MediumProperty("SupportsWireless", typeof (bool), false)
        });
    }
}
