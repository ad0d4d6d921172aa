/*
 * Translates between program names and the chip variable values that select them, using one fixed
 * table keyed by name. The name-to-values direction is a direct dictionary read. The reverse
 * direction scans every entry for the one whose boot scope, cycle and slot match. A special case
 * lets a Connected/LockedStandard pair match the user programs P1-P8. Both directions throw
 * InvalidOperationException for anything outside the table. Each table entry has a distinct boot
 * scope, cycle and slot triple, which the reverse lookup depends on.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Syrora.MpHal.ChipService
{
    /// <summary>
    /// Struct holding the combination of values for program variables for a set program.
    /// </summary>
    internal struct ProgramChangeInfo
    {
        /// <summary>
        /// All values are set once here. The table holds these structs by value, so
        /// ToProgramChangeInfo hands out a copy and callers cannot alter the table.
        /// </summary>
        internal ProgramChangeInfo(string bootScope, string cycle, int slot, string chipMode, bool useConnectedBootConditional)
        {
            this.BootScope = bootScope;
            this.ProgramCycle = cycle;
            this.ProgramSlot = slot;
            this.ChipMode = chipMode;
            // In the table this flag is true only for P1-P8, so only those entries accept the
            // Connected/LockedStandard rewrite in ProgramMatch.
            this.UseConnectedBootConditional = useConnectedBootConditional;
        }

        /// <summary>
        /// Gets value for Ninjago.App.BootScopePointer
        /// </summary>
        internal string BootScope { get; }

        /// <summary>
        /// Gets value for Ninjago.Adsp.Program.CycleSelect.ActiveProgram
        /// </summary>
        internal string ProgramCycle { get; }

        /// <summary>
        /// Gets value for  ChipMode
        /// </summary>
        internal string ChipMode { get; }

        /// <summary>
        /// Gets value for Ninjago.Adsp.Program.SlotSelect.ActiveProgram
        /// </summary>
        internal int ProgramSlot { get; }

        /// <summary>
        /// Gets value for UseConnectedBootConditional
        /// </summary>
        internal bool UseConnectedBootConditional { get; }

        /// <inheritdoc/>
        // for logging
        public override string ToString()
        {
            // Invariant culture keeps the output the same on every machine. For P3 it gives
            // "BootScope: User, ProgramCycleSelector UseCase, ChipMode: Normal, ProgramSlot: 2,
            // UseConnectedBootConditional: True".
            return string.Format(CultureInfo.InvariantCulture,
                "BootScope: {0}, ProgramCycleSelector {1}, ChipMode: {2}, ProgramSlot: {3}, UseConnectedBootConditional: {4}",
                this.BootScope, this.ProgramCycle, this.ChipMode, this.ProgramSlot, this.UseConnectedBootConditional);
        }
    }

    /// <summary>
    /// Interpreter holds all programs name with their values mapping and converter methods.
    /// </summary>
    internal static class ProgramInterpreter
    {
        /// <summary>
        /// Boot scope values are compared with ==, which is ordinal and case-sensitive, so callers
        /// must pass these exact spellings; "user" would not match "User". ConnectedBootScopeName
        /// appears in no table entry and is recognised only through the rewrite in ProgramMatch.
        /// </summary>
        internal const string UserBootScopeName = "User";
        internal const string ConnectedBootScopeName = "Connected";
        internal const string TechnicalBootScopeName = "NonUser";
        internal const string UtilityBootScopeName = "Utility";

        /// <summary>
        /// UseCase goes with the user boot scope, and the Locked cycles go with the technical and
        /// utility scopes. LockedStandard appears in no entry and matters only together with the
        /// Connected scope.
        /// </summary>
        internal const string UserProgramCycle = "UseCase";
        internal const string LockedStandardProgramCycle = "LockedStandard";
        internal const string LockedA0ProgramCycle = "LockedA0";
        internal const string LockedB0ProgramCycle = "LockedB0";
        internal const string LockedN0ProgramCycle = "LockedN0";
        internal const string LockedFactoryProgramCycle = "LockedFactory";
        internal const string LockedUtilityProgramCycle = "LockedUtility";

        /// <summary>
        /// Chip mode names travel along in ProgramChangeInfo but take no part in matching, so two
        /// entries may share a mode without ambiguity. Both InSitu programs do this.
        /// </summary>
        internal const string NormalChipModeName = "Normal";
        internal const string TechnicalChipModeName = "Technical";
        internal const string FpaChipModeName = "FPA";
        internal const string InSituChipModeName = "InSitu";
        internal const string InitialChipModeName = "Initial";
        internal const string FirmwareUpdateChipModeName = "FirmwareUpdate";
        internal const string ConnectedUnlockedChipModeName = "ConnectedUnlocked";
        internal const string DeviceUpdateChipModeName = "DeviceUpdate";
        internal const string DfiChipModeName = "Dfi";

        /// <summary>
        /// Map containing all programs with  combination of values for variables BootScope | ProgramCycle | ProgramSlot.
        /// </summary>
        private static readonly Dictionary<string, ProgramChangeInfo> bootCycleSlotInfoMap =
            new Dictionary<string, ProgramChangeInfo>
            {
                    { "P1", new ProgramChangeInfo(UserBootScopeName, UserProgramCycle, 0, NormalChipModeName, true) },
                    { "P2", new ProgramChangeInfo(UserBootScopeName, UserProgramCycle, 1, NormalChipModeName, true) },
                    { "P3", new ProgramChangeInfo(UserBootScopeName, UserProgramCycle, 2, NormalChipModeName, true) },
                    { "P4", new ProgramChangeInfo(UserBootScopeName, UserProgramCycle, 3, NormalChipModeName, true) },
                    { "P5", new ProgramChangeInfo(UserBootScopeName, UserProgramCycle, 4, NormalChipModeName, true) },
                    { "P6", new ProgramChangeInfo(UserBootScopeName, UserProgramCycle, 5, NormalChipModeName, true) },
                    { "P7", new ProgramChangeInfo(UserBootScopeName, UserProgramCycle, 6, NormalChipModeName, true) },
                    { "P8", new ProgramChangeInfo(UserBootScopeName, UserProgramCycle, 7, NormalChipModeName, true) },

                    { "TechnicalA0P1", new ProgramChangeInfo(TechnicalBootScopeName, LockedA0ProgramCycle, 0, TechnicalChipModeName, false) },
                    { "TechnicalA0P2", new ProgramChangeInfo(TechnicalBootScopeName, LockedA0ProgramCycle, 1, TechnicalChipModeName, false) },
                    { "TechnicalA0P3", new ProgramChangeInfo(TechnicalBootScopeName, LockedA0ProgramCycle, 2, TechnicalChipModeName, false) },
                    { "TechnicalA0P4", new ProgramChangeInfo(TechnicalBootScopeName, LockedA0ProgramCycle, 3, TechnicalChipModeName, false) },
                    { "TechnicalA0P5", new ProgramChangeInfo(TechnicalBootScopeName, LockedA0ProgramCycle, 4, TechnicalChipModeName, false) },
                    { "TechnicalA0P6", new ProgramChangeInfo(TechnicalBootScopeName, LockedA0ProgramCycle, 5, TechnicalChipModeName, false) },
                    { "TechnicalA0P7", new ProgramChangeInfo(TechnicalBootScopeName, LockedA0ProgramCycle, 6, TechnicalChipModeName, false) },
                    { "TechnicalA0P8", new ProgramChangeInfo(TechnicalBootScopeName, LockedA0ProgramCycle, 7, TechnicalChipModeName, false) },

                    { "TechnicalB0P1", new ProgramChangeInfo(TechnicalBootScopeName, LockedB0ProgramCycle, 0, TechnicalChipModeName, false) },
                    { "TechnicalB0P2", new ProgramChangeInfo(TechnicalBootScopeName, LockedB0ProgramCycle, 1, TechnicalChipModeName, false) },
                    { "TechnicalB0P3", new ProgramChangeInfo(TechnicalBootScopeName, LockedB0ProgramCycle, 2, TechnicalChipModeName, false) },
                    { "TechnicalB0P4", new ProgramChangeInfo(TechnicalBootScopeName, LockedB0ProgramCycle, 3, TechnicalChipModeName, false) },
                    { "TechnicalB0P5", new ProgramChangeInfo(TechnicalBootScopeName, LockedB0ProgramCycle, 4, TechnicalChipModeName, false) },
                    { "TechnicalB0P6", new ProgramChangeInfo(TechnicalBootScopeName, LockedB0ProgramCycle, 5, TechnicalChipModeName, false) },
                    { "TechnicalB0P7", new ProgramChangeInfo(TechnicalBootScopeName, LockedB0ProgramCycle, 6, TechnicalChipModeName, false) },
                    { "TechnicalB0P8", new ProgramChangeInfo(TechnicalBootScopeName, LockedB0ProgramCycle, 7, TechnicalChipModeName, false) },

                    { "TechnicalN0P1", new ProgramChangeInfo(TechnicalBootScopeName, LockedN0ProgramCycle, 0, TechnicalChipModeName, false) },
                    { "TechnicalN0P2", new ProgramChangeInfo(TechnicalBootScopeName, LockedN0ProgramCycle, 1, TechnicalChipModeName, false) },
                    { "TechnicalN0P3", new ProgramChangeInfo(TechnicalBootScopeName, LockedN0ProgramCycle, 2, TechnicalChipModeName, false) },
                    { "TechnicalN0P4", new ProgramChangeInfo(TechnicalBootScopeName, LockedN0ProgramCycle, 3, TechnicalChipModeName, false) },
                    { "TechnicalN0P5", new ProgramChangeInfo(TechnicalBootScopeName, LockedN0ProgramCycle, 4, TechnicalChipModeName, false) },
                    { "TechnicalN0P6", new ProgramChangeInfo(TechnicalBootScopeName, LockedN0ProgramCycle, 5, TechnicalChipModeName, false) },
                    { "TechnicalN0P7", new ProgramChangeInfo(TechnicalBootScopeName, LockedN0ProgramCycle, 6, TechnicalChipModeName, false) },
                    { "TechnicalN0P8", new ProgramChangeInfo(TechnicalBootScopeName, LockedN0ProgramCycle, 7, TechnicalChipModeName, false) },

                    { "TechnicalFactoryP1", new ProgramChangeInfo(TechnicalBootScopeName, LockedFactoryProgramCycle, 0, TechnicalChipModeName, false) },
                    { "TechnicalFactoryP2", new ProgramChangeInfo(TechnicalBootScopeName, LockedFactoryProgramCycle, 1, TechnicalChipModeName, false) },
                    { "TechnicalFactoryP3", new ProgramChangeInfo(TechnicalBootScopeName, LockedFactoryProgramCycle, 2, TechnicalChipModeName, false) },
                    { "TechnicalFactoryP4", new ProgramChangeInfo(TechnicalBootScopeName, LockedFactoryProgramCycle, 3, TechnicalChipModeName, false) },
                    { "TechnicalFactoryP5", new ProgramChangeInfo(TechnicalBootScopeName, LockedFactoryProgramCycle, 4, TechnicalChipModeName, false) },
                    { "TechnicalFactoryP6", new ProgramChangeInfo(TechnicalBootScopeName, LockedFactoryProgramCycle, 5, TechnicalChipModeName, false) },
                    { "TechnicalFactoryP7", new ProgramChangeInfo(TechnicalBootScopeName, LockedFactoryProgramCycle, 6, TechnicalChipModeName, false) },
                    { "TechnicalFactoryP8", new ProgramChangeInfo(TechnicalBootScopeName, LockedFactoryProgramCycle, 7, TechnicalChipModeName, false) },

                    { "FeedbackPathAnalyzer", new ProgramChangeInfo(UtilityBootScopeName, LockedUtilityProgramCycle, 0, FpaChipModeName, false) },
                    { "InSituRECD", new ProgramChangeInfo(UtilityBootScopeName, LockedUtilityProgramCycle, 1, InSituChipModeName, false) },
                    { "InSituAudiometry", new ProgramChangeInfo(UtilityBootScopeName, LockedUtilityProgramCycle, 2, InSituChipModeName, false) }
            };

        /// <summary>
        /// Convert combination of values for variables BootScope | ProgramCycle | ProgramSlot to program name.
        /// </summary>
        /// <param name="programSlot"> Value for variable Ninjago.Adsp.Program.SlotSelect.ActiveSlot </param>
        /// <param name="bootScope"> Value for variable Ninjago.App.BootScopePointer </param>
        /// <param name="programCycle"> Value for variable Ninjago.Adsp.Program.CycleSelect.ActiveCycle </param>
        /// <returns>Name of the program based on the combination of values for variables BootScope | ProgramCycle | ProgramSlot</returns>
        internal static string ToProgramName(int programSlot, string bootScope, string programCycle)
        {
            // SingleOrDefault walks the whole map. With no match it yields a default pair whose
            // Key is null, which the check below catches. If two entries matched it would throw
            // InvalidOperationException itself, so new entries must keep their triple unique.
            // Example: (2, "User", "UseCase") matches only P3, and (0, "Connected",
            // "LockedStandard") is rewritten to User/UseCase/0 and returns P1.
            var result = bootCycleSlotInfoMap
                .SingleOrDefault(kvp => ProgramMatch(programSlot, bootScope, programCycle, kvp.Value))
                .Key;
            if (string.IsNullOrEmpty(result))
            {
                // The message reports the caller's raw inputs, not the rewritten ones. Slot 8 with
                // User/UseCase lands here because that cycle only has slots 0 to 7 in the table.
                throw new InvalidOperationException(string.Format(
                    CultureInfo.InvariantCulture,
                    "Invalid program specification: programSlot: {0}, ramBootScopePointer: {1}, cycleVariable: {2}",
                    programSlot, bootScope, programCycle));
            }

            return result;
        }

        /// <summary>
        /// Decides whether one table entry accounts for the observed variable values. ToProgramName
        /// calls it once per entry.
        /// </summary>
        private static bool ProgramMatch(int programSlot, string bootScope, string programCycle, ProgramChangeInfo pci)
        {
            string currentBootScope = bootScope;
            string currentProgramCycle = programCycle;

            // Second boot transitions from connected to user are conditional and depending on behavior.
            // When writing the connected programs, the UseConnectedBootConditional field is set to true, so that if a connected
            // boot transition has happened, we ensure that the we store the values that imply that the second boot has transitioned to user.
            if (pci.UseConnectedBootConditional && bootScope == ConnectedBootScopeName && programCycle == LockedStandardProgramCycle)
            {
                // The rewrite changes only local copies, so the caller's values are unchanged when
                // the next entry is tested. Connected/LockedStandard/slot 5 tested against
                // TechnicalA0P6 (flag false) stays Connected and fails. Tested against P6 (flag
                // true), it becomes User/UseCase and matches.
                currentBootScope = UserBootScopeName;
                currentProgramCycle = UserProgramCycle;
            }

            // All three values must be equal. ChipMode and the conditional flag itself are never
            // compared.
            return currentBootScope == pci.BootScope && currentProgramCycle == pci.ProgramCycle && programSlot == pci.ProgramSlot;
        }

        /// <summary>
        /// Convert program name to struct holding the combination of values for program variables.
        /// </summary>
        /// <param name="program">Name of the program </param>
        /// <returns>Combination of values for variables BootScope | ProgramCycle | ProgramSlot</returns>
        internal static ProgramChangeInfo ToProgramChangeInfo(string program)
        {
            // A null name makes Dictionary.TryGetValue throw ArgumentNullException before this
            // check. Unknown names, including case variants such as "p1", reach the
            // InvalidOperationException because the dictionary uses the default ordinal comparer.
            if (!bootCycleSlotInfoMap.TryGetValue(program, out ProgramChangeInfo pci))
            {
                throw new InvalidOperationException("Invalid program: " + program);
            }

            // The struct is returned by value, so the caller gets its own copy of the table entry.
            return pci;
        }
    }
}
