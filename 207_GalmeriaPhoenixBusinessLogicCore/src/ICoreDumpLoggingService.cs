using System;
using Galmeria.Phoenix.BusinessLogic.CoreDump;
using System.Threading.Tasks;
using Galmeria.Phoenix.BusinessLogic.CloudServices;
using Galmeria.Phoenix.BusinessLogic.CoreDumpLoggingEngineInterface.UsageLoggingEvents;

namespace Galmeria.Phoenix.BusinessLogic.CoreDumpLoggingEngineInterface
{
    /// <summary>
    ///     Stores the coredumps in the cloud and allows to get the latest stored coredump from cloud.
    /// </summary>
    public interface ICoreDumpLoggingService
    {
        /// <summary>
        ///     Returns the Id of the last stored coredump in cloud.
        /// </summary>
        Task<CloudApiCallResult<CoreDumpId>> GetLastStoredCoreDump(string serialNumber, Version hiidInterfaceVersion,
            Version releasePackageVersion);

        /// <summary>
        ///     Stores the coredumps in the cloud.
        /// </summary>
        Task UploadCoreDumpsToCloud(string sessionId, StrictSide side, CoreDumpInstrumentInfo coreDumpFlowStatus,
            CoreDumpData coreDumps, bool optimizeCoredumpsBeforeSending);

        /// <summary>
        /// The parameter name says exception event, but any flow event is accepted, including the
        /// one for a flow ending without an exception. The exception is optional.
        /// </summary>
        void LogToTheLocalLogAndToTheUsageLogging(CoreDumpFlowEventBase coreDumpFlowEndedWithExceptionEvent,
            Exception e = null);
    }
}
