/*
 * Lists the program slots of a source session that have no in-order label match in a target
 * session, and returns them as one localized sentence. The private matcher reads both slot lists
 * from the program manager. The public method formats the matcher's result with the string
 * resolver. Both services are resolved lazily on first use.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.ProgramManager;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.CommonUI.Support.TransferSettings
{
    [Export(typeof(INotTransferredProgramsProvider), IsSingleton = true)]
    internal class NotTransferredProgramsProvider : INotTransferredProgramsProvider
    {
        private readonly Lazy<IProgramManager> programManager;
        private readonly Lazy<IPhoenixStringResolver> stringResolver;

        [ImportingConstructor]
        public NotTransferredProgramsProvider(Lazy<IProgramManager> programManager, Lazy<IPhoenixStringResolver> stringResolver)
        {
            this.programManager = programManager;
            this.stringResolver = stringResolver;
        }

        private BusinessLogic.SlotDescription[] GetNotTransferredProgramSlotDescriptions(string sourceSessionId, string targetsSessionId)
        {
            var sourceSlots = programManager.Value.GetSlotDescriptions(sourceSessionId, true);
            var destinationSlots = programManager.Value.GetSlotDescriptions(targetsSessionId, true);

            var notTransferredSlots = new List<BusinessLogic.SlotDescription>();

            // Two indices move in step: j advances only on a label match, so a source slot counts
            // as transferred only if its label equals the next unmatched destination label.
            // Example: source A, B, C against destination A, C keeps B. Source A, B against
            // destination B, A keeps A, because order matters. Extra destination slots are
            // ignored.
            int j = 0;
            for (int i = 0; i < sourceSlots.Length; i++)
            {
                if (j >= destinationSlots.Length || sourceSlots[i].Label != destinationSlots[j].Label)
                {
                    notTransferredSlots.Add(sourceSlots[i]);
                }
                else
                {
                    j++;
                }
            }
            return notTransferredSlots.ToArray();
        }

        public string GetNonTransferredPrograms(string sourceSessionId, string targetSessionId, string suffixKey)
        {
            var slots = GetNotTransferredProgramSlotDescriptions(sourceSessionId, targetSessionId);
            // When every source slot is matched, the method returns null rather than an empty
            // string.
            if (slots.IsNullOrEmpty())
            {
                return null;
            }
            // Each entry is the resolved slot name, a space and the slot label; the entries are
            // joined with commas and the suffix follows after one more space.
            var notTransferredProgramStrings = slots.Select(slot => stringResolver.Value.GetString($"String.Common.ProgramSlot.{slot.SlotId.ToLocatorName()}") + " " + slot.Label);
            var notTransferredSlotsString = string.Join(", ", notTransferredProgramStrings);
            var suffix = stringResolver.Value.GetString(suffixKey);
            return notTransferredSlotsString + " " + suffix;
        }
    }
}
