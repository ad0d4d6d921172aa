/*
 * Wraps a killswitch capability DTO in an IStoreable record keyed by a Guid, so the database
 * repository can store and reload it.
 */
using System;
using System.Text.Json.Serialization;
using Syrora.OneApp.Lib.Networking.Contracts.CCS.Model;
using Syrora.OneApp.Lib.Storage.Contracts.Database;

namespace Syrora.OneApp.Module.Startup.Core.Killswitch
{
    /// <summary>
    /// Killswitch database entry
    /// </summary>
    public sealed class KillswitchStoreable : IStoreable
    {
        /// <summary>
        /// The parameter names match the properties Id and KillswitchCapability, which lets
        /// System.Text.Json rebuild the record through this constructor.
        /// </summary>
        [JsonConstructor]
        public KillswitchStoreable(
            Guid id,
            KillswitchCapabilityDto killswitchCapability)
        {
            Id = id;
            KillswitchCapability = killswitchCapability;
        }

        /// <inheritdoc cref="Lib.Storage.Contracts.Database.IStoreable.Id" />
        public Guid Id { get; }
        
        /// <summary>
        /// Killswitch capability.
        /// </summary>
        public KillswitchCapabilityDto KillswitchCapability { get; set; }
    }
}
