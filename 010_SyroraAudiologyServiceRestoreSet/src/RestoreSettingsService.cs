/*
 * Provides settings restoration by delegating to the configuration replicator and then adjusting
 * ProdRegs on the copied result. CopyInstrumentConfiguration copies one side's configuration and,
 * only when something was copied, transfers the tinnitus volume-control state from source to
 * destination ProdRegs. GetIncompatiblePrograms passes straight through to the replicator.
 */
using System.Collections.Generic;
using Galmeria.Phoenix;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.Composition;

namespace Syrora.AudiologyService.RestoreSettingsService
{
    /// <summary>
    /// Provides settings restoration operations.
    /// </summary>
    [Export(typeof(IRestoreSettingsService), IsSingleton = true)]
    internal class RestoreSettingsService : IRestoreSettingsService
    {
        private readonly IConfigurationReplicator configurationReplicator;
        private readonly IProdRegsConverter prodRegsConverter;

        [ImportingConstructor]
        internal RestoreSettingsService(IConfigurationReplicator configurationReplicator, IProdRegsConverter prodRegsConverter)
        {
            this.configurationReplicator = configurationReplicator;
            this.prodRegsConverter = prodRegsConverter;
        }

        /// <inheritdoc />
        public bool CopyInstrumentConfiguration(CopyInstrumentConfigurationData sourceData, CopyInstrumentConfigurationData destinationData, StrictSide side, bool performBinauralSynchronization = true)
        {
            bool hasCopied = configurationReplicator.CopyInstrumentConfiguration(sourceData, destinationData, side, performBinauralSynchronization);

            // The conversion runs only after a successful copy. Its boolean result is not used,
            // and its ArgumentException for a general-to-program scope pair propagates out of this
            // method.
            if (hasCopied)
            {
                prodRegsConverter.TransferTinnitusVolumeControlState(
                    sourceData.HISystemConfiguration.HIProdRegs,
                    destinationData.HISystemConfiguration.HIProdRegs,
                    side);
            }

            // The result reflects only the copy, not whether the tinnitus state was transferred.
            return hasCopied;
        }

        /// <inheritdoc />
        public IEnumerable<ProgramSetup> GetIncompatiblePrograms(ProgramsData incompatibleProgramsData)
        {
            return configurationReplicator.GetIncompatiblePrograms(incompatibleProgramsData);
        }
    }
}
