/*
 * Provides a fixed list of medium properties for a test programming medium, built again as a new
 * read-only collection each time it is read.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Syrora.MpHal.MediumService.Common.MediumServiceProperties
{
    internal static class TestServiceMediumPropertiesConfiguration
    {
        /// <summary>
        /// Returns the same properties as MediumProperties, so each read also builds a new
        /// collection.
        /// </summary>
        public static IReadOnlyCollection<MediumProperty> DetectionMediumProperties
        {
            get
            {
                return MediumProperties;
            }
        }

        public static IReadOnlyCollection<MediumProperty> MediumProperties
        {
            get
            {
               
                // The values are built on every access, so callers never share one instance of the
                // list.
                var mediumProperties = new List<MediumProperty>
                {
                   new MediumProperty("ProgrammingMediumType", typeof(string), "TestService", false),
                   new MediumProperty("Protocol", typeof(string), "PIF2", false),
                   new MediumProperty("ProgrammingSpeed", typeof(int), 42000, false),
                   new MediumProperty("SerialNumber", Type.GetType(""), null, false),
                   new MediumProperty("MaximumTxPacketSize", typeof(int), 1000, false),
                   new MediumProperty("MaximumRxPacketSize", typeof(int), 1000, false),
                   new MediumProperty("SupportsWired", typeof(bool), true, false),
                   new MediumProperty("SupportsWireless", typeof(bool), false, false)
                };

                // The ReadOnlyCollection wrapper stops callers from adding or removing entries,
                // and no other reference to the list is kept.
                return new ReadOnlyCollection<MediumProperty>(mediumProperties);
            }
        }
    }
}
