/*
 * Reads a firmware update id over a wired link. The chip is identified first, and the update id is
 * read and CRC-checked only when the reported ChipFamily is 9. Any other family, or a missing
 * entry, returns Guid.Empty.
 */
using System.Threading.Tasks;
using Syrora.MpHal.Ninjago.Logical;
using System;



namespace Syrora.MpHal.ChipService
{
    /// <summary>
    /// This class handles one active connections to a wired client.
    /// </summary>
    internal class WiredConnectivityBehaviour : ConnectivityBehaviour
    {
        private readonly IExecutionContextGeneral executionContextGeneral;
        private readonly IMemoryChipAccessor chipAccessor;

        public WiredConnectivityBehaviour(
            IExecutionContextGeneral executionContextGeneral,
            IMemoryChipAccessor chipAccessor)
        {
            this.executionContextGeneral = executionContextGeneral;
            this.chipAccessor = chipAccessor;
        }

        internal override async Task<Guid> ReadUpdateIdAsync()
        {
            var chipInformation = await this.chipAccessor.IdentifyAsync().ConfigureAwait(continueOnCapturedContext: false);
            // Both conditions are needed: the key must be present and its value must equal 9.
            // Otherwise the code falls through to Guid.Empty.
            if (chipInformation.TryGetValue("ChipFamily", out var chipFamilyId) && chipFamilyId == 9)
            {
                // The inherited helper reads the id through the general execution context and
                // checks its CRC.
                var updateId = await ReadUpdateIdAndVerifyCrcAsync(this.executionContextGeneral).ConfigureAwait(false);
                return updateId;
            }

            return Guid.Empty;
        }
    }
}
