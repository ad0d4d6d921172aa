/*
 * Holds a wireless "MediumAgent" property table using protocol "BLE", together with the detection
 * timeout value and the property name it is stored under. The table is rebuilt on each access. It
 * marks most entries with a fourth constructor argument of true; SerialNumber and
 * MaxConnectionsWhileDetecting leave it out.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Syrora.MpHal.MediumService.Common.MediumServiceProperties
{
    public static class MediumAgentControllerPropertiesConfiguration
    {
        /// <summary>
        /// 20 * 1000 gives 20000 milliseconds, that is 20 seconds.
        /// </summary>
        public static int DefaultScanningTimeoutMs => 20 * 1000;

        /// <summary>
        /// The table stores the timeout under this name, so code that looks it up can use this
        /// property instead of repeating the string.
        /// </summary>
        public static string DefaultScanningTimeoutMsPropertyName
            => "DetectionTimeout";

        /// <summary>
        /// Despite its name this is a property, not a method, and it takes no medium name.
        /// ProgrammingMediumType is always "MediumAgent", and MaxConnectionsWhileDetecting is 2.
        /// </summary>
        public static IReadOnlyCollection<MediumProperty> GetMediumProperties => new ReadOnlyCollection<MediumProperty>(new List<MediumProperty>
        {
            new MediumProperty("ProgrammingMediumType", typeof(string), "MediumAgent", true),
            new MediumProperty("Protocol", typeof(string), "BLE", true),
            new MediumProperty("SerialNumber", Type.GetType("System.String"), null),
            new MediumProperty("MaximumTxPacketSize", typeof(int), 512, true),
            new MediumProperty("MaximumRxPacketSize", typeof(int), 512, true),
            new MediumProperty("MaxConnectionsWhileDetecting", typeof(int), 2),
            new MediumProperty(DefaultScanningTimeoutMsPropertyName, typeof(int), DefaultScanningTimeoutMs, true),
            new MediumProperty("SupportsWired", typeof(bool), false, true),
            new MediumProperty("SupportsWireless", typeof(bool), true, true)
        });
    }
}
