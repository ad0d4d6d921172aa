/*
 * Holds one property table for the "JLink" medium, protocol "SWD", and a helper that returns a
 * copy with ProgrammingMediumType renamed. The provider uses this single table for both detection
 * and normal use. It returns the plain table for "JLink" and the renamed copy for "JLinkEmulator".
 * Every access builds new objects.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Syrora.MpHal.MediumService.Common.MediumServiceProperties
{
    static class JLinkMediumPropertiesConfiguration
    {
        /// <summary>
        /// Renaming works as in the Hipro helper. Single throws if "ProgrammingMediumType" is
        /// missing or appears twice.
        /// </summary>
        public static IReadOnlyCollection<MediumProperty> GetMediumProperties(string programmingMedium)
        {
            var properties = MediumProperties.ToArray();
            properties.Single(p => p.Name == "ProgrammingMediumType").Value = programmingMedium;
            return new ReadOnlyCollection<MediumProperty>(properties);
        }

        /// <summary>
        /// Unlike the Hipro and ExpressLink tables, this one has no I2CTimeout entry.
        /// </summary>
        public static IReadOnlyCollection<MediumProperty> MediumProperties => new ReadOnlyCollection<MediumProperty>(new List<MediumProperty>
        {
            new MediumProperty("ProgrammingMediumType", typeof (string), "JLink"),
            new MediumProperty("Protocol", typeof (string), "SWD"),
            new MediumProperty("ProgrammingSpeed", typeof (int), 30000),
            new MediumProperty("SerialNumber", Type.GetType("System.String"), null),
            new MediumProperty("MaximumTxPacketSize", typeof (int), 8192),
            new MediumProperty("MaximumRxPacketSize", typeof (int), 8192),
            new MediumProperty("SupportsWired", typeof (bool), true),
            new MediumProperty("SupportsWireless", typeof (bool), false)
        });
    }
}
