/*
 * Holds two fixed property tables for the "ExpressLink" medium: one for detection and one for
 * normal use. Each getter builds a new list of new MediumProperty objects on every access, so
 * changing an item a caller got never affects a later call. The tables match the ExpressLink3 ones
 * except that ProgrammingMediumType reads "ExpressLink". Detection uses ProgrammingSpeed 42000 and
 * normal use uses 69000.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Syrora.MpHal.MediumService.Common.MediumServiceProperties
{
    static class ExpressLinkMediumPropertiesConfiguration
    {
        public static IReadOnlyCollection<MediumProperty> DetectionMediumProperties => new ReadOnlyCollection<MediumProperty>(new List<MediumProperty>
        {
            new MediumProperty("ProgrammingMediumType", typeof (string), "ExpressLink"),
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
        /// Identical to DetectionMediumProperties except ProgrammingSpeed, 69000 versus 42000.
        /// </summary>
        public static IReadOnlyCollection<MediumProperty> MediumProperties => new ReadOnlyCollection<MediumProperty>(new List<MediumProperty>
        {
            new MediumProperty("ProgrammingMediumType", typeof (string), "ExpressLink"),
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
