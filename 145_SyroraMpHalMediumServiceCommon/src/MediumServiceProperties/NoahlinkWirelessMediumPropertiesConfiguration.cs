/*
 * Holds the property table for the "NoahLinkWireless" medium using protocol "BLE", with a 20000 ms
 * DetectionTimeout. The provider returns it for both detection and normal use. It matches the
 * MediumAgent table except for ProgrammingMediumType and MaxConnectionsWhileDetecting, which is 1
 * here instead of 2. The table is rebuilt on each access.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Syrora.MpHal.MediumService.Common.MediumServiceProperties
{
    public static class NoahlinkWirelessMediumPropertiesConfiguration
    {
        /// <summary>
        /// 20 * 1000 = 20000 milliseconds.
        /// </summary>
        public static int DefaultScanningTimeoutMs => 20 * 1000;

        public static string DefaultScanningTimeoutMsPropertyName
            => "DetectionTimeout";

        /// <summary>
        /// A property despite the Get prefix. Each read creates new MediumProperty objects.
        /// </summary>
        public static IReadOnlyCollection<MediumProperty> GetMediumProperties => new ReadOnlyCollection<MediumProperty>(new List<MediumProperty>
        {
            new MediumProperty("ProgrammingMediumType", typeof(string), "NoahLinkWireless", true),
            new MediumProperty("Protocol", typeof(string), "BLE", true),
            new MediumProperty("SerialNumber", Type.GetType("System.String"), null),
            new MediumProperty("MaximumTxPacketSize", typeof(int), 512, true),
            new MediumProperty("MaximumRxPacketSize", typeof(int), 512, true),
            new MediumProperty("MaxConnectionsWhileDetecting", typeof(int), 1),
            new MediumProperty(DefaultScanningTimeoutMsPropertyName, typeof(int), DefaultScanningTimeoutMs, true),
            new MediumProperty("SupportsWired", typeof(bool), false, true),
            new MediumProperty("SupportsWireless", typeof(bool), true, true)
        });
    }
}
