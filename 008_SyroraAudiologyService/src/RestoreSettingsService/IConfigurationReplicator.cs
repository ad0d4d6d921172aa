using System.Collections.Generic;
using Galmeria.Phoenix;
using Galmeria.Phoenix.BusinessLogic;

namespace Syrora.AudiologyService.RestoreSettingsService
{
    public interface IConfigurationReplicator
    {
        /// <summary>
        /// Copy the replicator settings for selected sides based on initial prodregs and paramters.
        /// The copy function will handle transfer of ITC settings
        /// </summary>
        /// <param name="sourceData">The source replicator settings.</param>
        /// <param name="destinationData">The destination replicator settings.</param>
        /// <param name="side">The side to update.</param>
        /// <param name="performBinauralSynchronization">True if the binaural settings should be updated after copying. This normally occurs.</param>
        bool CopyInstrumentConfiguration(CopyInstrumentConfigurationData sourceData, CopyInstrumentConfigurationData destinationData, StrictSide side, bool performBinauralSynchronization = true);

        /// <summary>
        /// Analyze compatibility issues when a source instrument with programs is loaded to a destination and return removed programs.
        /// </summary>
        /// <returns>List of removed programs</returns>
        IEnumerable<ProgramSetup> GetIncompatiblePrograms(ProgramsData incompatibleProgramsData);
    }
}
