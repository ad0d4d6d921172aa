namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade
{
    using System.ServiceModel;
    using System.Threading.Tasks;
    using Galmeria.Phoenix.BusinessLogic.CoreDump;

    /// <summary>
    /// Facade to access the services of the CoreDump logging.
    /// </summary>
    [ServiceContract]
    public interface ICoreDumpLoggingFacade
    {
        /// <summary>
        /// Fetches the coredump metadata from a connected hearing aid.
        /// </summary>
        /// <param name="connectionId">A connection identifier for the session.</param>
        /// <param name="port">The hearing aid port/IHD address. A single hearing aid is "side" zero in a stereo hearing aid and "side" one in a mono hearing aids.</param>
        /// <returns>A task that on completion returns the coredump metadata.</returns>
        [OperationContract]
        Task<CoreDumpMetadata> GetCoreDumpMetadataAsync(string connectionId, string port);

        /// <summary>
        /// Fetches the coredump data from a connected hearing aid.
        /// </summary>
        /// <param name="connectionId">A connection identifier for the session.</param>
        /// <param name="port">The hearing aid port/IHD address. A single hearing aid is "side" zero in a stereo hearing aid and "side" one in a mono hearing aids.</param>
        /// <param name="coreDumpsIds">The coredumps to download, valid ids can be fetched using GetCoreDumpMetadataAsync.</param>
        /// <returns>A task that on completion returns the coredump metadata.</returns>
        [OperationContract]
        Task<CoreDumpData> GetCoreDumpDataAsync(string connectionId, string port, int[] coreDumpsIds);
    }
}
