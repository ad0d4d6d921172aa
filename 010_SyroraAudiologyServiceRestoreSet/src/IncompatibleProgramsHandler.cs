/*
 * Records, per strict side, which programs were removed as incompatible and whether session
 * settings were chosen, then answers whether the incompatibility is resolved. Both setters write
 * into the shared IncompatibleProgramsData, so they must run for a side before
 * IsIncompatibilityResolved reads that side.
 */
using System;
using System.Linq;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix;
using Galmeria.Phoenix.Composition;

namespace Syrora.AudiologyService.RestoreSettingsService
{
    /// <summary>
    /// Handles incompatible programs.
    /// </summary>
    [Export(typeof(IIncompatibleProgramsHandler), IsSingleton = true)]
    internal class IncompatibleProgramsHandler : IIncompatibleProgramsHandler
    {
        /// <inheritdoc />
        public bool IsIncompatibilityResolved(IncompatibleProgramsData data, Sideable<InstrumentSelectionData> instrumentSelection)
        {
            // A missing data object is reported as unresolved rather than throwing.
            if (data == null)
            {
                return false;
            }

            foreach (StrictSide side in instrumentSelection.StrictSides())
            {
                // A side counts only when it uses session data and has at least one removed
                // program; for example, left without session data and right with one removed
                // program gives true.
                if (data.UsesSessionData.Value(side))
                {
                    if (data.RemovedPrograms.Value(side).Any())
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <inheritdoc />
        public void SetRemovedIncompatiblePrograms(IncompatibleProgramsData data, StrictSide side, ProgramSetup[] removedPrograms)
        {
            // Null is rejected, but an empty array is accepted and leaves that side unresolved.
            if (removedPrograms == null)
            {
                throw new ArgumentNullException(nameof(removedPrograms));
            }

            data.RemovedPrograms.Assign(side, removedPrograms);
        }

        /// <inheritdoc />
        public void SetSelectSessionSettings(IncompatibleProgramsData data, StrictSide side, bool isSelectSessionSettingsHandled)
        {
            data.UsesSessionData.Assign(side, isSelectSessionSettingsHandled);
        }
    }
}
