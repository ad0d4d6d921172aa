/*
 * Answers questions about the FrequencyLowering trimmers of the instrument in a session. It builds
 * a trimmer path query, asks the trimmer manager which concrete paths match, and then reads those
 * trimmers' values or read-only flags. GetFrequencyLoweringProgramSlots first calls
 * IsFrequencyLoweringSupported, then reruns the same query and groups the "On" trimmers per side,
 * turning each path's program-slot part into a ProgramSlot through ToProgramSlot. The Contains
 * methods only inspect path strings the caller already holds and never call the trimmer manager.
 * The class keeps no state, so the one exported instance serves every session id it is given.
 */
using System.Collections.Generic;
using System.Linq;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.TrimmerManager;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.Application.BusinessTierFacade
{
    [Export(typeof(IFrequencyLoweringTrimmerHelper), IsSingleton = true)]
    public class FrequencyLoweringTrimmerHelper : IFrequencyLoweringTrimmerHelper
    {
        /// <summary>
        /// Only whether the query matches at least one path counts here. The trimmer values are
        /// never read, so a trimmer that exists but is set to "Off" still returns true.
        /// </summary>
        public bool IsFrequencyLoweringSupported(string sessionId, ITrimmerManager trimmerManager)
        {
            var queryTrimmerPath = TrimmerPath.Create(SystemPart.Instrument, side: null, programSlot: null, unitName: "FrequencyLowering", trimmerName: "FrequencyLoweringEnable");

            var trimmerPaths = trimmerManager.QueryTrimmerPaths(sessionId, queryTrimmerPath);

            return trimmerPaths.Length != 0;
        }

        public Sideable<ProgramSlot[]> GetFrequencyLoweringProgramSlots(string sessionId, ITrimmerManager trimmerManager)
        {
            // This is returned as newly constructed when the feature is unsupported, so callers
            // get an object with no side assigned rather than null.
            var programSlots = new Sideable<ProgramSlot[]>();
            if (!IsFrequencyLoweringSupported(sessionId, trimmerManager))
            {
                return programSlots;
            }

            var queryTrimmerPath = TrimmerPath.Create(SystemPart.Instrument, side: null, programSlot: null, unitName: "FrequencyLowering", trimmerName: "FrequencyLoweringEnable");
            var trimmerPaths = trimmerManager.QueryTrimmerPaths(sessionId, queryTrimmerPath);
            var trimmers = trimmerManager.GetTrimmers(sessionId, trimmerPaths);

            // Only left and right are visited. Each gets its own array, possibly empty, assigned
            // at the end of its pass.
            var sideMap = new[] { StrictSide.Left, StrictSide.Right };

            foreach (var side in sideMap)
            {
                var programSlotList = new List<ProgramSlot>();
                // Keeps trimmers whose value is exactly "On" (case-sensitive) and whose path side
                // part equals the enum name. For example, a path with side "Left" and slot
                // "Program2" set to "On" adds ProgramSlot.Program2 to the left array.
                programSlotList.AddRange(
                    trimmers.Where(t => t.Value == "On")
                    .Where(t=>TrimmerPath.GetPart(t.Path, TrimmerPathKey.Side) == side.ToString())
                    .Select(trimmer=> ToProgramSlot(TrimmerPath.GetPart(trimmer.Path, TrimmerPathKey.ProgramSlot))));
                // Sorts by the enum's underlying order, so the result does not depend on the order
                // GetTrimmers returned the trimmers in.
                programSlotList.Sort();
                programSlots.Assign(side, programSlotList.ToArray());
            }
            return programSlots;
        }

        /// <summary>
        /// The given side and slot go into the query. The result is true if at least one matched
        /// trimmer reads exactly "On".
        /// </summary>
        public bool IsFrequencyLoweringOn(string sessionId, ITrimmerManager trimmerManager, StrictSide? side = null, ProgramSlot? slot = null)
        {
            var queryTrimmerPath = TrimmerPath.Create(SystemPart.Instrument, 
                                                      side: side, 
                                                      programSlot: slot, 
                                                      unitName: "FrequencyLowering",
                                                      trimmerName: "FrequencyLoweringEnable");
            var trimmerPaths = trimmerManager.QueryTrimmerPaths(sessionId, queryTrimmerPath);
            // With no matching path, the answer is off and GetTrimmers is never called.
            if (trimmerPaths.Length == 0)
            {
                return false;
            }

            return trimmerManager.GetTrimmers(sessionId, trimmerPaths).Any(t=>t.Value == "On");
        }

        /// <summary>
        /// Here enabled means writable: the result comes from the read-only flag, not the value. A
        /// writable trimmer set to "Off" therefore returns true.
        /// </summary>
        public bool IsFrequencyLoweringEnabled(string sessionId, ITrimmerManager trimmerManager, StrictSide? side = null, ProgramSlot? slot = null)
        {
            var queryTrimmerPath = TrimmerPath.Create(SystemPart.Instrument,
                                                      side: side,
                                                      programSlot: slot,
                                                      unitName: "FrequencyLowering",
                                                      trimmerName: "FrequencyLoweringEnable");
            var trimmerPaths = trimmerManager.QueryTrimmerPaths(sessionId, queryTrimmerPath);
            if (trimmerPaths.Length == 0)
            {
                return false;
            }

            var trimmers = trimmerManager.GetTrimmers(sessionId, trimmerPaths);
            // Only the first returned trimmer's flag is checked, and any further matches are
            // ignored. The Any() guard gives false if GetTrimmers yields nothing for paths that
            // did match.
            return trimmers.Any() && !trimmers.First().IsReadOnly;
        }

        /// <summary>
        /// An empty array gives false. All four parts must match exactly: side "Right" with
        /// activeProgramSlot "Program1" matches only a FrequencyLoweringEnable path for that side
        /// and slot.
        /// </summary>
        public bool ContainsFrequencyLoweringEnableTrimmer(string[] trimmerPath, string side, string activeProgramSlot)
        {
            return trimmerPath.Any(p =>
                TrimmerPath.GetPart(p, TrimmerPathKey.Unit) == "FrequencyLowering"
                && TrimmerPath.GetPart(p, TrimmerPathKey.ProgramSlot) == activeProgramSlot
                && TrimmerPath.GetPart(p, TrimmerPathKey.Side) == side
                && TrimmerPath.GetPart(p, TrimmerPathKey.Name) == "FrequencyLoweringEnable");
        }

        /// <summary>
        /// This works like the enable check but has no program-slot condition, so a matching
        /// trimmer in any slot counts.
        /// </summary>
        public bool ContainsFrequencyLoweringTrimmer(string[] trimmerPath, string side, string trimmerName)
        {
            return trimmerPath.Any(p =>
                TrimmerPath.GetPart(p, TrimmerPathKey.Unit) == "FrequencyLowering"
                && TrimmerPath.GetPart(p, TrimmerPathKey.Side) == side
                && TrimmerPath.GetPart(p, TrimmerPathKey.Name) == trimmerName);
        }
        /// <summary>
        /// Matching is delegated to TrimmerPath.IsMatchingTrimmerPath with the slot, unit and
        /// trimmer name. No side is passed in.
        /// </summary>
        public bool ContainsBinauralFrequencyLoweringTrimmer(string[] trimmerPath, ProgramSlot programSlot)
        {
            return trimmerPath.Any(path => TrimmerPath.IsMatchingTrimmerPath(path, programSlot, "FrequencyLowering", "BinauralFrequencyLoweringEnable"));
        }

        /// <summary>
        /// Uses a case-sensitive exact match on the path's slot text. Anything else, including
        /// null, maps to NotProgram, which is then kept and sorted along with the other slots
        /// rather than dropped.
        /// </summary>
        private ProgramSlot ToProgramSlot(string programName)
        {
            switch (programName)
            {
                case "ActiveProgram":
                    return ProgramSlot.ActiveProgram;
                case "Program1":
                    return ProgramSlot.Program1;
                case "Program2":
                    return ProgramSlot.Program2;
                case "Program3":
                    return ProgramSlot.Program3;
                case "Program4":
                    return ProgramSlot.Program4;
                default:
                    return ProgramSlot.NotProgram;
            }
        }
    }
}
