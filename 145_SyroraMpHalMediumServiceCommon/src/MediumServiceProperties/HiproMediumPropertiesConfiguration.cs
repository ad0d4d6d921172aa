/*
 * Holds the detection and normal-use property tables shared by the Hipro family of media. It also
 * has two helpers that return a copy of a table with ProgrammingMediumType replaced by a
 * caller-supplied name. Each table getter builds new objects on every access. Because of that, a
 * helper can change the Value of its copy without touching what any other caller receives. The
 * provider returns the plain tables for "Hipro", "Hipro2" and "HiproUSB", which therefore all
 * report "Hipro". It uses the helpers for "Hipro2Emulator".
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Syrora.MpHal.MediumService.Common.MediumServiceProperties
{
    /// <summary>
    /// The two tables list the same names in the same order. They differ only in ProgrammingSpeed
    /// (19200 vs 400000) and in MaximumTxPacketSize and MaximumRxPacketSize (400 vs 1500).
    /// </summary>
    static class HiproMediumPropertiesConfiguration
    {
        /// <summary>
        /// Returns the detection table with only ProgrammingMediumType overwritten. For example,
        /// "Hipro2Emulator" gives a table identical to the Hipro detection table except that
        /// ProgrammingMediumType is "Hipro2Emulator".
        /// </summary>
        public static IReadOnlyCollection<MediumProperty> GetDetectionMediumProperties(string programmingMedium)
        {
            // ToArray copies the freshly built list. The getter has just created new
            // MediumProperty objects, so the Value change below affects only this result.
            var properties = DetectionMediumProperties.ToArray();
            // Single throws InvalidOperationException if no entry, or more than one entry, has
            // this name. The table has exactly one, so editing the table must keep that name
            // unique. programmingMedium is stored as given, even if it is null.
            properties.Single(p => p.Name == "ProgrammingMediumType").Value = programmingMedium;
            // Wrapping the array makes the result read-only as a collection, but each
            // MediumProperty inside can still be changed through its Value setter.
            return new ReadOnlyCollection<MediumProperty>(properties);
        }
        
        /// <summary>
        /// Pin settings are grouped as OutputPin3.* and OutputPin4.* with Type, LowLevel, HighLevel
        /// and DataInput sub-keys. Pin 3 has Type "Clock" and pin 4 has Type "Data"; their other
        /// sub-key values are the same. In this table ProgrammingSpeed is 19200 and both
        /// packet-size limits are 400.
        /// </summary>
        public static IReadOnlyCollection<MediumProperty> DetectionMediumProperties => new ReadOnlyCollection<MediumProperty>(new List<MediumProperty>
        {
            new MediumProperty("BatteryVoltage", typeof (string), "Voltage135"),
            new MediumProperty("Enable50MilliampBattery", typeof (bool), true),


            new MediumProperty("InputThresholdVoltage", typeof (double), 0.77),

            new MediumProperty("OutputPin3.Type", typeof (string), "Clock" ),
            new MediumProperty("OutputPin3.LowLevel.Impedance", typeof (string), "None"),
            new MediumProperty("OutputPin3.LowLevel.Voltage", typeof (string), "Ground"),
            new MediumProperty("OutputPin3.HighLevel.Impedance", typeof (string), "PullUpDown3KOhm"),
            new MediumProperty("OutputPin3.HighLevel.Voltage", typeof (string), "OutputVoltage"),
            new MediumProperty("OutputPin3.DataInput.Impedance", typeof (string), "PullUpDown3KOhm"),
            new MediumProperty("OutputPin3.DataInput.Voltage", typeof (string), "OutputVoltage"),

            new MediumProperty("OutputPin4.Type", typeof (string), "Data"),
            new MediumProperty("OutputPin4.LowLevel.Impedance", typeof (string), "None"),
            new MediumProperty("OutputPin4.LowLevel.Voltage", typeof (string), "Ground"),
            new MediumProperty("OutputPin4.HighLevel.Impedance", typeof (string), "PullUpDown3KOhm"),
            new MediumProperty("OutputPin4.HighLevel.Voltage", typeof (string), "OutputVoltage"),
            new MediumProperty("OutputPin4.DataInput.Impedance", typeof (string), "PullUpDown3KOhm"),
            new MediumProperty("OutputPin4.DataInput.Voltage", typeof (string), "OutputVoltage"),


            new MediumProperty("OutputVoltage", typeof (double), 1.35),
            new MediumProperty("ProgrammingSpeed", typeof (int), 19200),
            new MediumProperty("ProgrammingVoltage", typeof (double), 1.35),
            new MediumProperty("I2CTimeout", typeof (int), 1800),
            new MediumProperty("Protocol", typeof (string), "PIF2"),
            new MediumProperty("AddCrc", typeof (bool), true),
            new MediumProperty("AllocatedNumberOfBytes", typeof (int), 254),
            new MediumProperty("ChannelIndex", typeof (int), 0),
            new MediumProperty("MaximumNumberOfPackages", typeof (int), -1),
            new MediumProperty("MaximumTxPacketSize", typeof (int), 400),
            new MediumProperty("MaximumRxPacketSize", typeof (int), 400),
            new MediumProperty("NearLinkDeviceId", typeof (int), 0 ),
            new MediumProperty("NearLinkVendorId", typeof (int), 0 ),
            new MediumProperty("ProgrammingMediumType", typeof (string), "Hipro"),
            new MediumProperty("SerialNumber", Type.GetType("System.String"), null),

            new MediumProperty("SupportsWired", typeof (bool), true),
            new MediumProperty("SupportsWireless", typeof (bool), false),

            new MediumProperty("DeviceId", Type.GetType("System.String"), null),
        });


        /// <summary>
        /// Same copy-and-rename step as GetDetectionMediumProperties, but applied to the normal-use
        /// table. The provider calls it for "Hipro2Emulator".
        /// </summary>
        public static IReadOnlyCollection<MediumProperty> GetMediumProperties(string programmingMedium)
        {
            // Copies a freshly built table, so renaming it cannot reach other callers.
            var properties = MediumProperties.ToArray();
            // Throws if the name is missing or duplicated. The table below has exactly one entry
            // with this name.
            properties.Single(p => p.Name == "ProgrammingMediumType").Value = programmingMedium;
            return new ReadOnlyCollection<MediumProperty>(properties);
        }
        
        /// <summary>
        /// Same entries and order as DetectionMediumProperties. The differences are
        /// ProgrammingSpeed 400000 instead of 19200, and MaximumTxPacketSize and
        /// MaximumRxPacketSize of 1500 instead of 400.
        /// </summary>
        public static IReadOnlyCollection<MediumProperty> MediumProperties => new ReadOnlyCollection<MediumProperty>(new List<MediumProperty>
        {
            new MediumProperty("BatteryVoltage", typeof (string), "Voltage135"),
            new MediumProperty("Enable50MilliampBattery", typeof (bool), true),


            new MediumProperty("InputThresholdVoltage", typeof (double), 0.77),

            new MediumProperty("OutputPin3.Type", typeof (string), "Clock" ),
            new MediumProperty("OutputPin3.LowLevel.Impedance", typeof (string), "None"),
            new MediumProperty("OutputPin3.LowLevel.Voltage", typeof (string), "Ground"),
            new MediumProperty("OutputPin3.HighLevel.Impedance", typeof (string), "PullUpDown3KOhm"),
            new MediumProperty("OutputPin3.HighLevel.Voltage", typeof (string), "OutputVoltage"),
            new MediumProperty("OutputPin3.DataInput.Impedance", typeof (string), "PullUpDown3KOhm"),
            new MediumProperty("OutputPin3.DataInput.Voltage", typeof (string), "OutputVoltage"),

            new MediumProperty("OutputPin4.Type", typeof (string), "Data"),
            new MediumProperty("OutputPin4.LowLevel.Impedance", typeof (string), "None"),
            new MediumProperty("OutputPin4.LowLevel.Voltage", typeof (string), "Ground"),
            new MediumProperty("OutputPin4.HighLevel.Impedance", typeof (string), "PullUpDown3KOhm"),
            new MediumProperty("OutputPin4.HighLevel.Voltage", typeof (string), "OutputVoltage"),
            new MediumProperty("OutputPin4.DataInput.Impedance", typeof (string), "PullUpDown3KOhm"),
            new MediumProperty("OutputPin4.DataInput.Voltage", typeof (string), "OutputVoltage"),


            new MediumProperty("OutputVoltage", typeof (double), 1.35),
            new MediumProperty("ProgrammingSpeed", typeof (int), 400000),
            new MediumProperty("ProgrammingVoltage", typeof (double), 1.35),
            new MediumProperty("I2CTimeout", typeof (int), 1800),
            new MediumProperty("Protocol", typeof (string), "PIF2"),
            new MediumProperty("AddCrc", typeof (bool), true),
            new MediumProperty("AllocatedNumberOfBytes", typeof (int), 254),
            new MediumProperty("ChannelIndex", typeof (int), 0),
            new MediumProperty("MaximumNumberOfPackages", typeof (int), -1),
            new MediumProperty("MaximumTxPacketSize", typeof (int), 1500),
            new MediumProperty("MaximumRxPacketSize", typeof (int), 1500),
            new MediumProperty("NearLinkDeviceId", typeof (int), 0 ),
            new MediumProperty("NearLinkVendorId", typeof (int), 0 ),
            new MediumProperty("ProgrammingMediumType", typeof (string), "Hipro"),
            new MediumProperty("SerialNumber", Type.GetType("System.String"), null),

            new MediumProperty("SupportsWired", typeof (bool), true),
            new MediumProperty("SupportsWireless", typeof (bool), false),

            new MediumProperty("DeviceId", Type.GetType("System.String"), null),
        });
    }
}
