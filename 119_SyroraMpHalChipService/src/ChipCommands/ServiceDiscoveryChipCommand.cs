/*
 * Interactive command that lists discovered services as pairs of a uint uid and a Version.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace Syrora.MpHal.ChipService.ChipCommands
{
    [DataContract]
    [KnownType(typeof((uint, Version)))]
    public class ServiceDiscoveryChipCommand : ChipCommand
    {
        public override string Name => "ServiceDiscoveryChipCommand";

        public override bool IsInteractiveCommand => true;

        /// <summary>
        /// The list starts empty with a capacity of 20 and has a private setter, so callers add to
        /// this list rather than replace it.
        /// </summary>
        [DataMember]
        public List<(uint Uid, Version Version)> Services { get; private set; } = new List<(uint, Version)>(20);
    }
}
#pragma warning restore 1591
