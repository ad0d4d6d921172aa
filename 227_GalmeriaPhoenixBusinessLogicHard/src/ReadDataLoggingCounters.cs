/*
 * Reads usage counters from a device through the hilogs service of the MfD service manager and
 * turns them into an IDataLoggingCounters result. Each public operation first resolves a fitting
 * session and side to a port id and communication port through the medium connection storage. A
 * read has three steps: query the counter info, build one get_counters operation for each
 * available session, then execute them all in one package and merge each operation's sampling
 * inputs into its output. The merged results feed the extraction helpers and, after the own-voice
 * counter is removed when consent is absent, an upload event sent through application usage
 * logging. Activate and Deactivate switch the ReadDataLogging feature on the same port, checking
 * its current state first.
 */
using Syrora.MpHal.MfDServiceManager;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade
{
    using Newtonsoft.Json;
    using Galmeria.Phoenix.ApplicationService.LoggingService;
    using Galmeria.Phoenix.ApplicationService.UsageLoggingService;
    using Galmeria.Phoenix.BusinessLogic;
    using Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade.ApplicationUsageLogging;
    using Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade.Common;
    using Galmeria.Phoenix.BusinessLogic.SessionStorage;
    using Galmeria.Phoenix.Composition;

    /// <summary>
    /// Exported as IReadDataLoggingCounters with IsSingleton set. The instance holds no per-call
    /// state: only the injected services, one callbacks object and the constant names below.
    /// </summary>
    [Export(typeof(IReadDataLoggingCounters), IsSingleton = true)]
    public class ReadDataLoggingCounters : IReadDataLoggingCounters, ILoggable
    {
        /// <summary>
        /// Sampling types. They are sent as sampling_type in get_counters requests, and
        /// DailySession and MonthlySession are also passed to the extraction helpers for the recent
        /// and long-term counters.
        /// </summary>
        private const int DailySession = 0;
        private const int MonthlySession = 1;
        private const int LastSession = 2;
        /// <summary>
        /// Keys written into each get_counters request and copied back into each result dictionary
        /// by ExecuteReadDataLogging, so every result records which sampling type and session
        /// offset produced it.
        /// </summary>
        private const string SamplingTypeName = "sampling_type";
        private const string SessionsFromNowName = "sessions_from_now";
        /// <summary>
        /// Parameter key of the reset_counters request; its value comes from
        /// DataLoggingStartDateTime.
        /// </summary>
        private const string LastClearTimestampName = "last_clear_timestamp";
        /// <summary>
        /// Prefix of every operation path, joined by GetServiceMethod. It is also the service name
        /// whose declared version GetCounterInfo reports.
        /// </summary>
        private const string ServiceName = "hilogs";

        /// <summary>
        /// Name under which the timing sensors around Activate, Deactivate and
        /// GetDataLoggingCounters are created.
        /// </summary>
        private readonly string performanceSensorName = "DataLogging";

        /// <summary>
        /// Bare operation names; GetServiceMethod turns them into full paths such as
        /// hilogs.get_counters.
        /// </summary>
        private readonly string getCountersName = "get_counters";
        private readonly string getCountersLogInfoName = "get_counters_log_info";
        private readonly string getResetCountersName = "reset_counters";
        private readonly IPhoenixMfDServiceManager mfDServiceManager;
        private readonly IExtractDataLoggingCounters extractDataLoggingCounters;
        /// <summary>
        /// One callbacks instance, created in the constructor and handed to every ActivateAsync
        /// call; its handlers have empty bodies.
        /// </summary>
        private readonly ReadDataLoggingUtlServiceCallbacks readDataLoggingUtlServiceCallbacks;
        private readonly IDateTimeProvider dateTimeProvider;
        private readonly IApplicationUsageLogging applicationUsageLogging;
        private readonly IMediumConnectionStorage mediumConnectionStorage;

        public ILogging Logging { get; }

        /// <summary>
        /// Logging is optional and defaults to null; the debug-only serialization paths check it
        /// for null before building their strings.
        /// </summary>
        [ImportingConstructor]
        public ReadDataLoggingCounters(
            IPhoenixMfDServiceManager mfDServiceManager,
            IExtractDataLoggingCounters extractDataLoggingCounters,
            IApplicationUsageLogging usageLogging,
            IMediumConnectionStorage mediumConnectionStorage,
            IDateTimeProvider dateTimeProvider,
            ILogging<IReadDataLoggingCounters> logging = null)
        {
            this.readDataLoggingUtlServiceCallbacks = new ReadDataLoggingUtlServiceCallbacks();
            this.mfDServiceManager = mfDServiceManager;
            this.extractDataLoggingCounters = extractDataLoggingCounters;
            this.Logging = logging;
            this.applicationUsageLogging = usageLogging;
            this.mediumConnectionStorage = mediumConnectionStorage;
            this.dateTimeProvider = dateTimeProvider;
        }

        /// <summary>
        /// Builds an operation path from the service prefix: get_counters becomes
        /// hilogs.get_counters.
        /// </summary>
        private static string GetServiceMethod(string methodName)
        {
            return string.Concat(ServiceName, ".", methodName);
        }

        /// <summary>
        /// Activates the ReadDataLogging feature on the side's port only when it is not already
        /// active, so repeated calls cause no second activation. Returns true on success. Any
        /// failure, including a fitting session with no stored medium connection, is logged as
        /// fatal and rethrown rather than reported as false.
        /// </summary>
        public async Task<bool> Activate(string fittingSessionId, StrictSide side)
        {
            const string FunctionName = nameof(ReadDataLoggingCounters) + "." + nameof(Activate);

            using (Logging.CreatePerformanceSensor(this.performanceSensorName, $"{FunctionName}: calling Activate on side: {side}"))
            {
                try
                {
                    var mediumProps = GetMediumProps(fittingSessionId, side);

                    if (!this.mfDServiceManager.IsActivated(mediumProps.PortId, mediumProps.CommunicationPort, MfDServiceFeatureContext.ReadDataLogging.Name))
                    {
                        await this.mfDServiceManager.ActivateAsync(mediumProps.PortId, mediumProps.CommunicationPort, this.readDataLoggingUtlServiceCallbacks, MfDServiceFeatureContext.ReadDataLogging.Name).ConfigureAwait(false);
                    }

                    return true;
                }
                catch (Exception ex)
                {
                    this.Log().Fatal(FunctionName + $" failed for fitting session {fittingSessionId} on side {side}", ex);

                    throw;
                }
            }
        }

        /// <summary>
        /// Counterpart of Activate: deactivates only when the feature is currently active, so
        /// calling it on an inactive port just returns true. Errors are logged as fatal and
        /// rethrown.
        /// </summary>
        public async Task<bool> Deactivate(string fittingSessionId, StrictSide side)
        {
            const string FunctionName = nameof(ReadDataLoggingCounters) + "." + nameof(Deactivate);

            using (Logging.CreatePerformanceSensor(this.performanceSensorName, $"{FunctionName}: calling Deactivate on side: {side}"))
            {
                try
                {
                    var mediumProps = GetMediumProps(fittingSessionId, side);
                    if (this.mfDServiceManager.IsActivated(mediumProps.PortId, mediumProps.CommunicationPort, MfDServiceFeatureContext.ReadDataLogging.Name))
                    {
                        await this.mfDServiceManager.DeactivateAsync(mediumProps.PortId, mediumProps.CommunicationPort, MfDServiceFeatureContext.ReadDataLogging.Name).ConfigureAwait(false);
                    }

                    return true;
                }
                catch (Exception ex)
                {
                    this.Log().Fatal(FunctionName + $" failed for fitting session {fittingSessionId} on side {side}", ex);

                    throw;
                }
            }
        }

        /// <summary>
        /// Sends hilogs.reset_counters with last_clear_timestamp set to DataLoggingStartDateTime.
        /// Returns false without executing anything when the port's service catalog lacks that
        /// operation, and true after the package has executed. Unlike the other public methods it
        /// runs without a performance sensor.
        /// </summary>
        public async Task<bool> ResetCounters(string fittingSessionId, StrictSide side)
        {
            const string FunctionName = nameof(ReadDataLoggingCounters) + "." + nameof(ResetCounters);

            try
            {
                var mediumProps = GetMediumProps(fittingSessionId, side);
                var utlCounters = this.mfDServiceManager.GetServiceCatalog(mediumProps.PortId, mediumProps.CommunicationPort);
                var resetCountersCommand = GetServiceMethod(this.getResetCountersName);

                if (utlCounters.HasOperationWithPath(resetCountersCommand))
                {
                    var operationPackageBuilder = this.mfDServiceManager.CreateServiceOperationPackageBuilder(mediumProps.PortId, mediumProps.CommunicationPort);

                    var parameters = new Dictionary<string, object>
                    {
                        { LastClearTimestampName, this.DataLoggingStartDateTime },
                    };

                    // The operation handed back through out is discarded, because no output of the
                    // reset is read.
                    var operationPackage = operationPackageBuilder
                        .AddOperation(utlCounters.FindOperationWithPath(resetCountersCommand), parameters, out _)
                        .Build();

                    await this.mfDServiceManager.ExecuteAsync(mediumProps.PortId, mediumProps.CommunicationPort, operationPackage);

                    return true;
                }

                return false;
            }
            catch (Exception ex)
            {
                this.Log().Fatal(FunctionName + $" failed for fitting session {fittingSessionId} on side {side}", ex);

                throw;
            }
        }

        /// <summary>
        /// Returns null when the catalog lacks get_counters_log_info, or when no fitting-session
        /// counters or no read operations are available; otherwise it reads all daily and monthly
        /// sessions in one package. Failures are logged as fatal and rethrown. A failed cloud
        /// upload is caught inside UploadCountersToCloud and does not change the result. The
        /// consent flag only affects the upload path.
        /// </summary>
        public async Task<IDataLoggingCounters> GetDataLoggingCounters(string fittingSessionId, StrictSide side, bool conversationActivityConsent)
        {
            const string FunctionName = nameof(ReadDataLoggingCounters) + "." + nameof(GetDataLoggingCounters);

            using (Logging.CreatePerformanceSensor(this.performanceSensorName, $"{FunctionName}: Reading data logging counters on side: {side}"))
            {
                try
                {
                    (string portId, string communicationPort) = this.GetMediumProps(fittingSessionId, side);
                    (Version hiLogsContractVersion, IDictionary<string, object> counterInfo) = await GetCounterInfo(portId, communicationPort);
                    // GetCounterInfo returns (null, null) when the operation is missing, so both
                    // values are checked together.
                    if (counterInfo == null || hiLogsContractVersion == null)
                    {
                        return null;
                    }

                    var countersLogInfo = this.BuildCountersLogInfo(counterInfo, hiLogsContractVersion, side);
                    // ToArray runs the lazy BundleOperations iterator once, so the Any check and
                    // the execution see the same list.
                    var operationSpecifications = this.BundleOperations(countersLogInfo).ToArray();

                    // With AvailableFittingSessions at 0 nothing is read, even when daily or
                    // monthly sessions are reported. The list is also empty when
                    // AvailableFittingSessions is above 1 and both the daily and monthly counts
                    // are 0.
                    if (countersLogInfo.AvailableFittingSessions == 0 || !operationSpecifications.Any())
                    {
                        this.Log().Debug($"*DATALOGGING* No datalogging read on {side} side. There is not fitting-session counters available. " +
                            $"Could be because data-logging has just been cleared (last clear-date is: {countersLogInfo.LastCleared}) " +
                            "because data-logging has been turned off/on recently or it's a new HI");

                        return null;
                    }

                    // Each returned dictionary carries the sampling_type and sessions_from_now it
                    // was requested with. DailySession and MonthlySession are then passed for the
                    // recent and long-term counters.
                    var bundledCounterResults = await this.ExecuteReadDataLogging(operationSpecifications, portId, communicationPort);
                    var dataLoggingCounters = new DataLoggingCounters
                    {
                        StartDate = countersLogInfo.SessionStart,
                        LastClearedDate = countersLogInfo.LastCleared,
                        RecentCounters = extractDataLoggingCounters.GetConversationTrackingCounters(bundledCounterResults, DailySession),
                        LongTermCounters = extractDataLoggingCounters.GetConversationTrackingCounters(bundledCounterResults, MonthlySession),
                    };

                    // The same results are deconstructed into two session groups, and each of the
                    // following extraction calls receives both groups.
                    var (daySessions, monthSessions) = bundledCounterResults.GetDataLoggingSessions();
                    dataLoggingCounters.LastSessionCounters = extractDataLoggingCounters.GetLastSessionConversationTracking(daySessions, monthSessions);
                    dataLoggingCounters.UsageDuration = extractDataLoggingCounters.GetUsageDurationCounters(daySessions, monthSessions);
                    dataLoggingCounters.ProgramUsage = extractDataLoggingCounters.GetProgramUsageDistribution(daySessions, monthSessions);
                    dataLoggingCounters.StreamingUsage = extractDataLoggingCounters.GetStreamingDistribution(daySessions, monthSessions);
                    dataLoggingCounters.VolumeOffset = extractDataLoggingCounters.GetVolumeControlOffsets(daySessions, monthSessions);
                    dataLoggingCounters.LastSessionOnTime = extractDataLoggingCounters.GetLastSessionOnTime(daySessions, monthSessions);
                    dataLoggingCounters.LastSessionWearTime = extractDataLoggingCounters.GetLastSessionWearTime(daySessions, monthSessions);

                    // Called only after every extraction call has run on the unmodified results.
                    // Without consent, the own-voice removal in ValidateCounters changes these
                    // same dictionaries in place.
                    UploadCountersToCloud(side, (hiLogsContractVersion, counterInfo), bundledCounterResults, countersLogInfo, conversationActivityConsent);
                    return dataLoggingCounters;
                }
                catch (Exception ex)
                {
                    this.Log().Fatal(FunctionName + $" failed for fitting session {fittingSessionId} on side {side}", ex);

                    throw;
                }
            }
        }

        /// <summary>
        /// Builds an UploadCountersEvent from the raw counter info and the bundled results and
        /// passes it to application usage logging. Any exception, including a failed cast or lookup
        /// in ValidateCounters, is caught and logged only at debug level, so a failed upload never
        /// fails the read.
        /// </summary>
        private void UploadCountersToCloud(StrictSide side, (Version HiLogsContractVersion, IDictionary<string, object> Data) counterInfo,
            IDictionary<string, object>[] bundledCounterResults, ICountersLogInfo countersLogInfo, bool conversationActivityConsent)
        {
            try
            {
                ValidateCounters(ref bundledCounterResults, conversationActivityConsent);
                var uploadCountersEvent = new UploadCountersEvent(counterInfo.Data, bundledCounterResults, side, countersLogInfo.HiLogsContractVersion);
                // The whole event is serialized to JSON only when debug logging is enabled,
                // because the string is used only for this log line.
                if (this.Logging != null && this.Logging.IsDebugEnabled)
                {
                    var str = JsonConvert.SerializeObject(uploadCountersEvent);
                    this.Log().Debug($"\n*DATALOGGING* - Upload to Godzilla SIDE: {side}\n {str}\n");
                }

                this.applicationUsageLogging.TrackEvent(uploadCountersEvent);
            }
            catch (Exception ex)
            {
                this.Log().Debug($"*DATALOGGING* - Upload to Godzilla failed on side: {side} exception : {ex.Message}");
            }
        }

        /// <summary>
        /// Without conversation-activity consent, removes the own-voice entry in place from the
        /// counter_info dictionary of every result and returns the removed names. With consent, it
        /// leaves the results untouched and returns null. Each result must hold a Dictionary under
        /// counter_info, or the lookup or cast throws; a result without an own-voice key is left as
        /// it is.
        /// </summary>
        private static string[] ValidateCounters(ref IDictionary<string, object>[] bundledCounterResults, bool conversationActivityConsent)
        {
            string[] removedCounters = null;

            if (!conversationActivityConsent)
            {
                var ownVoiceCounter = "own-voice";
                removedCounters = new string[] { ownVoiceCounter };

                foreach (var session in bundledCounterResults)
                {
                    ((Dictionary<string, object>)session["counter_info"]).Remove(ownVoiceCounter);
                }
            }

            return removedCounters;
        }

        /// <summary>
        /// Seconds from the fixed epoch built below to the provider's current UTC time, rounded to
        /// an int by Convert.ToInt32. For example, a UtcNow exactly one day after the epoch gives
        /// 86400. The epoch has an unspecified kind, so the subtraction compares plain time values.
        /// </summary>
        private int DataLoggingStartDateTime
        {
            get
            {
                var dateTime = new DateTime(2015, 1, 1);
                return Convert.ToInt32((this.dateTimeProvider.UtcNow - dateTime).TotalSeconds);
            }
        }

        /// <summary>
        /// Resolves the fitting session to its medium connection: the connection id becomes the
        /// port id, and the side's connection state supplies the communication port. Throws
        /// ArgumentException when no connection is stored for the session; the public callers log
        /// it and rethrow.
        /// </summary>
        private (string PortId, string CommunicationPort) GetMediumProps(string fittingSessionId, StrictSide side)
        {
            if (this.mediumConnectionStorage.TryFindMediumConnectionForRead(fittingSessionId, out var mediumSession))
            {
                var connectionState = mediumSession.ConnectionState.Value(side);
                var portId = mediumSession.MediumConnectionId;
                var communicationPort = connectionState.CommunicationPort;

                return (portId, communicationPort);
            }
            else
            {
                throw new ArgumentException("No medium session related to fitting session " + fittingSessionId);
            }
        }

        /// <summary>
        /// Copies the eight counter-info values into a CountersLogInfo. Each entry must be present
        /// and hold a boxed int, or the indexer or cast throws. Returns null and logs at debug
        /// level when counterInfo is null, though GetDataLoggingCounters returns before calling it
        /// with null.
        /// </summary>
        private ICountersLogInfo BuildCountersLogInfo(IDictionary<string, object> counterInfo, Version hiLogsContractVersion, StrictSide side)
        {
            if (counterInfo != null)
            {
                int maxDailySession = (int)counterInfo["max_daily_sessions"];
                int maxMonthlySession = (int)counterInfo["max_monthly_sessions"];
                int maxFittingSession = (int)counterInfo["max_fitting_sessions"];
                int availableDailySessions = (int)counterInfo["available_daily_sessions"];
                int availableMonthlySessions = (int)counterInfo["available_monthly_sessions"];
                int availableFittingSessions = (int)counterInfo["available_fitting_sessions"];
                int fittingTimestamp = (int)counterInfo["fitting_timestamp"];
                int lastClearedTimestamp = (int)counterInfo["last_cleared_timestamp"];

                var countersLogInfo = new CountersLogInfo(
                        maxDailySession,
                        maxMonthlySession,
                        maxFittingSession,
                        availableDailySessions,
                        availableMonthlySessions,
                        availableFittingSessions,
                        fittingTimestamp,
                        lastClearedTimestamp,
                        hiLogsContractVersion);

                if (this.Logging != null && this.Logging.IsDebugEnabled)
                {
                    var contents = countersLogInfo.SerializeObject();
                    this.Log().Debug($"*DATALOGGING* - COUNTER INFO - SIDE: {side}\n {contents}");
                }

                return countersLogInfo;
            }
            else
            {
                this.Log().Debug($"*DATALOGGING* - COUNTER INFO IS NULL {side}");
            }

            return null;
        }

        /// <summary>
        /// Executes hilogs.get_counters_log_info with no parameters. It returns the declared
        /// version of the hilogs service together with that operation's output, read after
        /// execution through the operation captured by out. When the catalog lacks the operation it
        /// logs a fatal message and returns (null, null) instead of throwing. Services.Single
        /// throws unless exactly one declaration is named hilogs; that error is logged and
        /// rethrown.
        /// </summary>
        private async Task<(Version HiLogsContractVersion, IDictionary<string, object> CounterInfo)> GetCounterInfo(string mediumSessionId, string port)
        {
            const string FunctionName = nameof(ReadDataLoggingCounters) + "." + nameof(GetCounterInfo);

            try
            {
                var utlCounters = this.mfDServiceManager.GetServiceCatalog(mediumSessionId, port);
                var getCounterInfoCommand = GetServiceMethod(this.getCountersLogInfoName);

                if (utlCounters.HasOperationWithPath(getCounterInfoCommand))
                {
                    var operationPackage = this.mfDServiceManager.CreateServiceOperationPackageBuilder(mediumSessionId, port)
                        .AddOperation(utlCounters.FindOperationWithPath(getCounterInfoCommand), new Dictionary<string, object>(), out var operation).Build();

                    await this.mfDServiceManager.ExecuteAsync(mediumSessionId, port, operationPackage);
                    return (
                        utlCounters.Services.Single(serviceDeclaration => serviceDeclaration.Name == ServiceName).Version,
                        operation.Output);
                }

                this.Log().Fatal(FunctionName + $" Service catalog does not contain operation with name {this.getCountersLogInfoName} for medium session {mediumSessionId} on port {port}");
                return (null, null);
            }
            catch (Exception ex)
            {
                this.Log().Fatal(FunctionName + $" failed for medium session {mediumSessionId} on port {port}", ex);

                throw;
            }
        }

        /// <summary>
        /// Adds one operation for each specification to a single package, appends a keep-session
        /// step and executes everything in one call. Every path is checked while the package is
        /// built, so one missing operation throws ArgumentException before anything is executed.
        /// </summary>
        private async Task<IDictionary<string, object>[]> ExecuteReadDataLogging(IEnumerable<UtlOperationSpecification> readCountersOperations, string mediumSessionId, string port)
        {
            var utlCounters = this.mfDServiceManager.GetServiceCatalog(mediumSessionId, port);
            var operationPackageBuilder = this.mfDServiceManager.CreateServiceOperationPackageBuilder(mediumSessionId, port);

            foreach (var operationSpecification in readCountersOperations)
            {
                var methodName = GetServiceMethod(operationSpecification.MethodName);
                if (!utlCounters.HasOperationWithPath(methodName))
                {
                    throw new ArgumentException("The utl service catalog does not contain the operation " + methodName);
                }

                var samplingParam = CreateSamplingParam(operationSpecification.SamplingType, operationSpecification.SamplingParameter);
                operationPackageBuilder = operationPackageBuilder.AddOperation(utlCounters.FindOperationWithPath(methodName), samplingParam, out _);
            }

            var operationPackage = operationPackageBuilder.AddKeepSession().Build();

            await this.mfDServiceManager.ExecuteAsync(mediumSessionId, port, operationPackage);

            var bundledCounterResults = new List<IDictionary<string, object>>();
            // Results keep the order of operationPackage.Operations. Add throws if an output
            // already contains sampling_type or sessions_from_now.
            foreach (var operation in operationPackage.Operations)
            {
                IDictionary<string, object> result = operation.Output;
                // Input is read back as the dictionary built by CreateSamplingParam, and
                // Convert.ToInt32 turns its boxed value into an int.
                result.Add(SamplingTypeName, Convert.ToInt32(((IDictionary<string, object>)operation.Input)[SamplingTypeName]));
                result.Add(SessionsFromNowName, Convert.ToInt32(((IDictionary<string, object>)operation.Input)[SessionsFromNowName]));
                bundledCounterResults.Add(result);
            }

            return bundledCounterResults.ToArray();
        }

        /// <summary>
        /// Lazily yields get_counters specifications. First comes one with sampling type 2 and
        /// offset 0, but only when exactly one fitting session is available; then one for each
        /// daily offset and one for each monthly offset. For example, 1 fitting, 3 daily and 2
        /// monthly sessions yield (2,0), (0,0), (0,1), (0,2), (1,0), (1,1): six operations.
        /// </summary>
        private IEnumerable<UtlOperationSpecification> BundleOperations(ICountersLogInfo counterLogInfo)
        {
            if (counterLogInfo.AvailableFittingSessions == 1)
            {
                yield return new UtlOperationSpecification(this.getCountersName, 2, 0);
            }

            for (int samplingParameter = 0; samplingParameter < counterLogInfo.AvailableDailySessions; samplingParameter++)
            {
                yield return new UtlOperationSpecification(this.getCountersName, DailySession, samplingParameter);
            }

            for (int samplingParameter = 0; samplingParameter < counterLogInfo.AvailableMonthlySessions; samplingParameter++)
            {
                yield return new UtlOperationSpecification(this.getCountersName, MonthlySession, samplingParameter);
            }
        }

        /// <summary>
        /// Request parameters for one get_counters call; ExecuteReadDataLogging reads the same two
        /// keys back from operation.Input after execution.
        /// </summary>
        private static Dictionary<string, object> CreateSamplingParam(int samplingType, int sessionsFromNow)
        {
            return new Dictionary<string, object>
            {
                { SamplingTypeName, samplingType },
                { SessionsFromNowName, sessionsFromNow },
            };
        }
    }
}
