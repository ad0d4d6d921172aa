/*
 * Carries a chip event subscription request: a subscribe flag plus node-address and event-byte
 * pairs, reported as interactive through the base command's overrides.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using System;

namespace Syrora.MpHal.ChipService.ChipCommands
{
    /// <summary>
    /// Registers this handler type with data contract serialization so it can appear where a more
    /// general type is declared.
    /// </summary>
    [KnownType(typeof(EventHandler<Dictionary<string, object>>))]
    public class EventChipCommand : ChipCommand
    {
        public override string Name => nameof(EventChipCommand);

        public override bool IsInteractiveCommand => true;

        public bool Subscribe { get; set; }

        public IList<(int nodeAddress, byte evt)> Events { get; set; }
    }
}
