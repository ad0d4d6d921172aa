/*
 * Data contract for one programming medium. It holds the medium's name, type and connection
 * string, its availability, whether it supports wired and wireless programming, its current and
 * available firmware versions with an upgrade flag, and a map of string properties.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Syrora.MpHal.MediumDetectionManager;

[DataContract]
public class ProgrammingMedium
{
    [DataMember] public string Name { get; set; }

    [DataMember] public string MediumType { get; set; }

    [DataMember] public bool AvailabilityStatus { get; set; }

    [DataMember] public bool SupportsWirelessProgramming { get; set; }

    [DataMember] public bool SupportsWiredProgramming { get; set; }

    [DataMember] public string ConnectionString { get; set; }

    /// <summary>
    /// Nothing here initializes the map, so it stays null unless a caller or the deserializer sets
    /// it.
    /// </summary>
    [DataMember] public IDictionary<string, string> MediumProperties { get; set; }

    [DataMember] public bool CanBeUpgraded { get; set; }

    [DataMember] public string AvailableFirmwareVersion { get; set; }

    [DataMember] public string FirmwareVersion { get; set; }
}
