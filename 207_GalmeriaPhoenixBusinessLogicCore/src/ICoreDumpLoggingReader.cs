/*
 * Contract for reading core dumps from a hearing instrument through a medium connection id and
 * port, and for working out the reading flow's next status.
 */
using System;
using Galmeria.Phoenix.BusinessLogic.CoreDump;
using System.Threading.Tasks;
using Galmeria.Phoenix.BusinessLogic.CoreDumpLoggingEngineInterface.UsageLoggingEvents;

namespace Galmeria.Phoenix.BusinessLogic.CoreDumpLoggingEngineInterface
{
    public interface ICoreDumpLoggingReader
    {
        Task<CoreDumpData> ReadAllCoreDumpsAsync(string mediumConnectionId, string port);

        /// <summary>
        /// Takes the last id the cloud already holds, so an implementation can limit the read to
        /// dumps after it.
        /// </summary>
        Task<CoreDumpData> ReadNewCoreDumpsAsync(string mediumConnectionId, string port,
            long lastIdKnownToCloud);

        /// <summary>
        /// Combines the previous status, the medium and preference flags and the instrument's
        /// identity into the next status.
        /// </summary>
        Task<CoreDumpReadingStatus> UpdateCoreDumpStatusAsync(CoreDumpReadingStatus previousCoreDumpFlowStatus,
            string mediumConnectionSessionId, string port, bool mediumSupportsCoreDumpQuerying,
            bool coreDumpReadingEnabledInPreferences, Version releasePackage, string productModel,
            string serialNumber);
    }
}
