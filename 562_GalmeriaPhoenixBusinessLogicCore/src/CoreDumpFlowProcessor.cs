namespace Galmeria.Phoenix.BusinessLogic.CoreDumpLoggingManager
{
    using System;
    using System.Linq;
    using System.Threading.Tasks;
    using Galmeria.Phoenix.ApplicationService.LoggingService;
    using Galmeria.Phoenix.BusinessLogic.CoreDump;
    using Galmeria.Phoenix.BusinessLogic.CoreDumpLoggingEngineInterface;
    using Galmeria.Phoenix.BusinessLogic.CoreDumpLoggingEngineInterface.UsageLoggingEvents;
    using Galmeria.Phoenix.BusinessLogic.SessionStorage;
    using Galmeria.Phoenix.Composition;

    /// <summary>
    /// The core-dump flow of a connected fitting session (written from its caller, the facade's core-dump logging module,
    /// and the parts beside it). The connect flow (211) leaves each connected side's reading status in the session's
    /// temporary data; a side whose instrument holds core dumps the flow has not read yet (NotReadingCores) has them read
    /// and sent to the cloud, which keeps only those newer than its last one (as the firmware upgrade's flow sends them).
    /// The side's status then records the read (CoreDumpsReadyForUploadToCloud), so a later connect of the same instrument
    /// with the same latest dump reads nothing again. The flow runs in the background: the contract is one-way.
    /// </summary>
    [Export(typeof(ICoreDumpFlowProcessor), IsSingleton = true)]
    public sealed class CoreDumpFlowProcessor : ICoreDumpFlowProcessor, ILoggable
    {
        private readonly Lazy<ISessionStorage> sessionStorage;
        private readonly Lazy<IMediumConnectionStorage> mediumConnectionStorage;
        private readonly Lazy<ICoreDumpLoggingReader> coreDumpLoggingReader;
        private readonly Lazy<ICoreDumpLoggingService> coreDumpLoggingService;

        public ILogging Logging { get; private set; }

        [ImportingConstructor]
        public CoreDumpFlowProcessor(
            Lazy<ISessionStorage> sessionStorage,
            Lazy<IMediumConnectionStorage> mediumConnectionStorage,
            Lazy<ICoreDumpLoggingReader> coreDumpLoggingReader,
            Lazy<ICoreDumpLoggingService> coreDumpLoggingService,
            [Instance(IsOptional = true)] ILogging<CoreDumpFlowProcessor> logging = null)
        {
            this.sessionStorage = sessionStorage;
            this.mediumConnectionStorage = mediumConnectionStorage;
            this.coreDumpLoggingReader = coreDumpLoggingReader;
            this.coreDumpLoggingService = coreDumpLoggingService;
            this.Logging = logging;
        }

        public void StartCoreDumpFlow(string fittingSessionId)
        {
            _ = Task.Run(() => this.RunCoreDumpFlowAsync(fittingSessionId));
        }

        private async Task RunCoreDumpFlowAsync(string fittingSessionId)
        {
            SessionData session = this.sessionStorage.Value.GetSessionForRead(fittingSessionId);
            if (session?.TemporaryData == null || !this.mediumConnectionStorage.Value.TryFindMediumConnectionForRead(fittingSessionId, out MediumConnectionSession mediumConnection))
            {
                this.Log().Error("Core dump flow: no connected session data for fittingSessionId:<{0}>", fittingSessionId);
                return;
            }

            var connectedSides = mediumConnection.ConnectionState.StrictSides()
                .Where(side => mediumConnection.ConnectionState.Value(side).ConnectionStatus == InstrumentConnectionStatus.MainCommunicationConnection);
            foreach (StrictSide side in connectedSides)
            {
                var status = (CoreDumpReadingStatus)session.TemporaryData.GetGeneralValue(side, CoreDumpReadingStatus.TemporaryDataKeyCoreDumpFlowConnectInfo);
                if (status == null)
                {
                    continue;
                }

                if (status.Status == CoreDumpStatus.Disabled)
                {
                    this.coreDumpLoggingService.Value.LogToTheLocalLogAndToTheUsageLogging(
                        new CoreDumpFlowEndedWithoutExceptionEvent(fittingSessionId, side, CoreDumpFlowEndCause.PreconditionsForStartNotMet, 0, status.StatusMessage));
                    continue;
                }

                if (status.Status != CoreDumpStatus.NotReadingCores)
                {
                    continue;
                }

                this.coreDumpLoggingService.Value.LogToTheLocalLogAndToTheUsageLogging(new CoreDumpFlowStartedEvent(fittingSessionId, side));
                try
                {
                    CoreDumpData coreDumps = await this.coreDumpLoggingReader.Value.ReadAllCoreDumpsAsync(
                        mediumConnection.MediumConnectionId,
                        mediumConnection.ConnectionState.Value(side).CommunicationPort).ConfigureAwait(false);
                    this.StoreStatus(fittingSessionId, side, new CoreDumpReadingStatus(CoreDumpStatus.CoreDumpsReadyForUploadToCloud, status.CoreDumpInstrumentInfo));

                    await this.coreDumpLoggingService.Value.UploadCoreDumpsToCloud(fittingSessionId, side, status.CoreDumpInstrumentInfo, coreDumps, true).ConfigureAwait(false);
                }
                catch (Exception e)
                {
                    this.coreDumpLoggingService.Value.LogToTheLocalLogAndToTheUsageLogging(
                        new CoreDumpFlowEndedWithExceptionEvent(fittingSessionId, side, e.GetType().Name), e);
                }
            }
        }

        private void StoreStatus(string fittingSessionId, StrictSide side, CoreDumpReadingStatus status)
        {
            if (!this.sessionStorage.Value.TryGetSessionForWrite(fittingSessionId, out ISessionDataTransaction transaction))
            {
                return;
            }

            using (transaction)
            {
                transaction.Session.TemporaryData.SetGeneralValue(status, side, CoreDumpReadingStatus.TemporaryDataKeyCoreDumpFlowConnectInfo);
                transaction.Commit();
            }
        }
    }
}
