using System;
using System.Threading.Tasks;
using Galmeria.Phoenix.BusinessLogic.CoreDump;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade
{
    /// <summary>
    /// Wrapper of HAL core dump manager with logging.
    /// </summary>
    [Export(typeof(ICoreDumpLoggingFacade), IsSingleton = true)]
    public class CoreDumpLoggingFacade : ICoreDumpLoggingFacade
    {
        private readonly ICoreDumpManager coreDumpManager;

        [ImportingConstructor]
        public CoreDumpLoggingFacade([Instance("ServiceWrapper")] ICoreDumpManager coreDumpManager)
        {
            this.coreDumpManager = coreDumpManager ?? throw new ArgumentNullException(nameof(coreDumpManager));
        }

        /// <summary>
        /// Get the whole core dump metadata.
        /// </summary>
        /// <param name="connectionId">Connection id.</param>
        /// <param name="port">Port.</param>
        /// <returns>Core dump metadata.</returns>
        public async Task<CoreDumpMetadata> GetCoreDumpMetadataAsync(string connectionId, string port)
        {
            // Passed straight through; ConfigureAwait(false) avoids resuming on the caller's
            // context.
            var result = await this.coreDumpManager.GetCoreDumpInfoAsync(connectionId, port).ConfigureAwait(false);
            return result;
        }

        /// <summary>
        /// Get selected core dump data.
        /// </summary>
        /// <param name="connectionId">Connection id.</param>
        /// <param name="port">Port.</param>
        /// <param name="coreDumpsIds">Core dump ids.</param>
        /// <returns>Core dump data.</returns>
        public async Task<CoreDumpData> GetCoreDumpDataAsync(string connectionId, string port, int[] coreDumpsIds)
        {
            // The platform UID and HIID data are read synchronously after the raw dump arrives,
            // and the three are bundled into one result.
            var rawData = await this.coreDumpManager.GetCoreDumpDataAsync(connectionId, port, coreDumpsIds).ConfigureAwait(false);
            var esPlatformUid = this.coreDumpManager.GetEsPlatformTargetUid(connectionId, port);
            var hiidData = this.coreDumpManager.GetHiidDataAsJson(connectionId, port);
            return new CoreDumpData(rawData, esPlatformUid, hiidData);
        }
    }
}
