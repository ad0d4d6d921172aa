using Galmeria.Phoenix;

namespace Galmeria.Phoenix.BusinessLogic.TransferSettingsEngine
{
    /// <summary>
    /// Defines the status of the possible transfer of a specific trimmer-value from one instrument to another.
    /// </summary>
    public enum TrimmerTransferStatus
    {
        /// <summary>
        /// The trimmer-value was able to be transferred and still the same value as prior to the transfer.
        /// </summary>
        Transferred,

        /// <summary>
        /// The trimmer-value was that unequal in source and target instrument, that it is necessary to adpat it to the target instrument.
        /// Example:
        /// Spain has 3 eNRT ports, USA only one. Suppose in the source instrument (Spain) ENRTPort2 was chosen. In the target instrument (USA), ENRTPort1 is accordingly chosen.
        /// Or if in Spain the "advanced method" type is chosen, in the UK the "basic method" is chosen.
        /// </summary>
        NotTransferred,

        /// <summary>
        /// The trimmer-value from the source instrument is not transferable at all.
        /// Examples:
        ///    Spain has NRTEnhanchedAdvanced versions of a module, other countries don't supply those versions.
        ///    Spain has Hydra version of a module, other countries don't supply those versions.
        /// </summary>
        NotPossibleToTransfer
    }
}
