/*
 * Interactive chip command for Hiid variables: it holds the variable names, a name-to-value
 * dictionary, the Hiid version and the platform uid used by the endpoint server.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using Syrora.MpHal.HearingInstrumentContracts;

namespace Syrora.MpHal.ChipService.ChipCommands
{
    /// <summary>
    /// These known types let int, int array, string, bool and Version values in HiidVariableValues
    /// be serialized as object entries.
    /// </summary>
    [DataContract]
    [KnownType(typeof(int))]
    [KnownType(typeof(int[]))]
    [KnownType(typeof(int[][]))]
    [KnownType(typeof(string))]
    [KnownType(typeof(bool))]
    [KnownType(typeof(Version))]
    public class ReadHiidChipCommand : ChipCommand
    {
        public override string Name => "ReadHiidChipCommand";

        public override bool IsInteractiveCommand => true;

        [DataMember]
        public Dictionary<string, object> HiidVariableValues { get; set; }

        /// <summary>
        /// A read-only collection interface, so the command exposes no way to add or remove names.
        /// </summary>
        [DataMember]
        public IReadOnlyCollection<string> HiidVariableNames { get; set; }

        [DataMember]
        public Version HiidVersion { get; set; }

        /// <summary>
        /// Gets or sets the platform used by the Endpoint Server.
        /// </summary>
        /// <value>
        /// The endpoint server platform.
        /// </value>
        [DataMember]
        public int EsPlatformTargetUid { get; set; }
    }
}
#pragma warning restore 1591
