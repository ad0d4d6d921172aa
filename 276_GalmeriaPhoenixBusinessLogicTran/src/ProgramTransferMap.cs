using System.Collections.Generic;
using Galmeria.Phoenix;

namespace Galmeria.Phoenix.BusinessLogic.TransferSettingsEngine
{
    /// <summary>
    /// Mapping of target program id to source program id.
    /// </summary>
    public class ProgramTransferMap
    {
        /// <summary>
        /// Keyed by target program, so one source program may feed several targets; the reverse
        /// lookup below returns only the first such target.
        /// </summary>
        public IReadOnlyDictionary<ProgramId, SourceProgramTransferInfo> TargetToSourceProgramMap { get; }

        public ProgramTransferMap(IReadOnlyDictionary<ProgramId, SourceProgramTransferInfo> targetToSourceProgramMap)
        {
            TargetToSourceProgramMap = targetToSourceProgramMap;
        }

        /// <summary>
        /// Gets the target program for a given source program.
        /// </summary>
        /// <returns>Found program id. Might be null if no target program for the given source program is found.</returns>
        public ProgramId? GetTargetProgramFromSource(ProgramId sourceProgram)
        {
            // Stays null when no entry's source matches, including an empty map.
            ProgramId? targetProgram = null;

            // Linear scan in dictionary enumeration order; with several targets sharing a source,
            // which one is returned is not defined by this code.
            foreach (var pair in TargetToSourceProgramMap)
            {
                if (pair.Value.SourceProgramId == sourceProgram)
                {
                    targetProgram = pair.Key;
                    break;
                }
            }

            return targetProgram;
        }
    }
}
