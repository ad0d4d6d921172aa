/*
 * Runs the ambient noise level meter service for a medium session and port, and serves its latest
 * reading from a cache. Starting activates the feature if needed, subscribes to
 * sound_environment.ambient_sound_level and executes start_sound_level_meter. After that, each
 * event stores its level in the cache under a session/port key. GetBackgroundNoiseLevel returns
 * that cached level only while it is at most 1000 ms old, and otherwise returns -1. It may first
 * launch a background restart, gated by per-key restart timestamps kept in a nested state object.
 * Stopping unsubscribes, executes stop_sound_level_meter and deactivates the feature.
 */
namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade
{
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Threading.Tasks;

    using Syrora.MpHal.MfDServiceManager;

    using Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade.Common;
    using Galmeria.Phoenix.ApplicationService.LoggingService;
    using Galmeria.Phoenix.Composition;
    using static Galmeria.Phoenix.ApplicationService.LoggingService.LoggingExtension;

    [Export(new[] { typeof(INoiseLevelMeterUtlService) }, IsSingleton = true)]
    public class NoiseLevelMeterUtlService : INoiseLevelMeterUtlService, IMfDServiceCallbacks, ILoggable
    {
        // Maximum age of a cached reading that may still be returned. Exactly 1000 ms old is
        // accepted, while 1001 ms is rejected.
        public const int maxAcceptedNoiseLevelDelayMs = 1000;
        // Used twice. A reading older than this counts as an outage, and any restart is refused
        // until this long after the last recorded restart start or finish.
        public const int LongMissingUpdateSvcRestartTimeoutMs = 4000;
        // A restart is forced once the last recorded restart timestamp is at least this old. This
        // can only happen after the 4000 ms gate has opened, since 30000 exceeds 4000.
        public const int UnconditionalSvcRestartTimeoutMs = 30000;
        // Returned when no fresh reading is available or reading the cache fails.
        private const double GetBackgroundNoiseLevelDefaultResult = -1.0;
        private readonly IPhoenixMfDServiceManager mfdServiceManager;
        private readonly IDateTimeProvider dateTimeProvider;
        private readonly IInSituAudiometryManagerCache inSituAudiometryManagerCacheObject;
        private readonly ITaskService taskService;
        // One instance shared by all sessions and ports. It keeps its timestamps in a
        // ConcurrentDictionary keyed the same way as the cache.
        private BackgroundNoiseLevelServiceStateInfo svcInfo;
        public ILogging Logging { get; private set; }

        [ImportingConstructor]
        public NoiseLevelMeterUtlService(IPhoenixMfDServiceManager mfdServiceManager,
            IDateTimeProvider dateTimeProvider,
            IInSituAudiometryManagerCache cacheObj,
            ITaskService taskService,
            [Instance(IsOptional = true)] ILogging<InSituAudiometryManagerFacade> logging = null)
        {
            this.mfdServiceManager = mfdServiceManager;
            this.inSituAudiometryManagerCacheObject = cacheObj;
            this.dateTimeProvider = dateTimeProvider;
            this.Logging = logging;
            this.taskService = taskService;
            this.svcInfo = new BackgroundNoiseLevelServiceStateInfo();
        }

        // Looks up start_sound_level_meter in the catalog and builds a package holding only that
        // operation, with period 3 and timeout 60. Start and restart both use it, so they always
        // send identical parameters.
        private IMfDServiceOperationPackage BuildOperation(IMfDServiceCatalog catalog, string sessionId, string port)
        {
            IMfDOperationDeclaration startSoundLevelMeterOperation = catalog.FindOperationWithPath("sound_environment.start_sound_level_meter");
            IMfDServiceOperationPackageBuilder builder = this.mfdServiceManager.CreateServiceOperationPackageBuilder(sessionId, port);
            Dictionary<string, object> startSoundLevelMeterOperationParams = new Dictionary<string, object>
            {
                { "period", 3 },
                { "timeout", 60 },
            };

            // The out value describing the added operation is discarded.
            builder.AddOperation(startSoundLevelMeterOperation, startSoundLevelMeterOperationParams, out _);
            return builder.Build();
        }

        public async Task<bool> TryStartSoundLevelMeterAsync(string sessionId, string port)
        {
            try
            {
                // Clearing before starting means a reading cached by an earlier run cannot be
                // served as fresh afterwards.
                this.inSituAudiometryManagerCacheObject.Clear();
                // Stamping the start here keeps IsServiceRestartRequired from requesting a
                // background restart within 4000 ms of this moment.
                this.svcInfo.UpdateServiceIsRestartedStart(sessionId, port, this.dateTimeProvider.Now);

                // Activation registers this object as the callbacks, which is how EventReceived
                // later receives the ambient level events.
                if (!this.mfdServiceManager.IsActivated(sessionId, port, MfDServiceFeatureContext.NoiseLevelMeter.Name))
                {
                    await this.mfdServiceManager
                        .ActivateAsync(sessionId, port, this, MfDServiceFeatureContext.NoiseLevelMeter.Name);
                }

                IMfDServiceCatalog catalog =
                    this.mfdServiceManager.GetServiceCatalog(sessionId, port);

                // Find specific events
                IMfDEventDeclaration desiredAmbientNoiseLevelEvent;
                desiredAmbientNoiseLevelEvent =
                    catalog.FindEventWithPath(
                        "sound_environment.ambient_sound_level");
                // ConfigureAwait(false) lets the rest of the method continue on a thread-pool
                // thread instead of the caller's context.
                await this.mfdServiceManager
                    .SubscribeEventAsync(
                        sessionId, port, new IMfDEventDeclaration[] { desiredAmbientNoiseLevelEvent, })
                    .ConfigureAwait(false);

                // Build and execute operation
                IMfDServiceOperationPackage op =
                    BuildOperation(catalog, sessionId, port);
                await this.mfdServiceManager
                    .ExecuteAsync(sessionId, port, op)
                    .ConfigureAwait(false);

                // Re-stamping at completion moves the 4000 ms and 30000 ms windows to the moment
                // the start finished.
                this.svcInfo.UpdateServiceIsRestartedDone(sessionId, port, this.dateTimeProvider.Now);

                return true;
            }
            catch (OperationCanceledException)
            {
                // On cancellation the finish is still stamped and false is returned.
                this.svcInfo.UpdateServiceIsRestartedDone(sessionId, port, this.dateTimeProvider.Now);
                return false;
            }
            catch (Exception ce)
            {
                // Any other failure is logged as fatal, stamped as finished and rethrown, so the
                // caller sees the exception rather than false.
                this.Log()
                    .Fatal(
                        $"{nameof(this.TryStartSoundLevelMeterAsync)} " +
                        $"sound_environment.start_sound_level_meter failed for medium session {sessionId} on port {port}",
                        ce);
                this.svcInfo.UpdateServiceIsRestartedDone(sessionId, port, this.dateTimeProvider.Now);
                throw;
            }
        }

        // Each of the three steps, unsubscribe, stop operation and deactivate, has its own
        // handler. A cancelled step only flips the result to false, so the later steps still run.
        // Exceptions not handled there are logged, rethrown and logged again by the outer catch.
        // Neither the cache nor the restart timestamps are touched, so a cached reading simply
        // ages past 1000 ms.
        public async Task<bool> TryStopSoundLevelMeterAsync(string sessionId, string port)
        {
            // Starts true and is only ever set to false.
            bool operationSucceeded = true;
            try
            {
                // If the service is not activated, return immediately.
                // Do not even attempt to deactivate the service: It will cause an InvalidOperationException
                if (!this.mfdServiceManager.IsActivated(sessionId, port, MfDServiceFeatureContext.NoiseLevelMeter.Name))
                {
                    // An inactive service counts as already stopped.
                    return true;
                }

                IMfDServiceCatalog catalog =
                    this.mfdServiceManager.GetServiceCatalog(sessionId, port);

                // Find specific events
                IMfDEventDeclaration desiredAmbientNoiseLevelEvent;
                desiredAmbientNoiseLevelEvent =
                    catalog.FindEventWithPath(
                        "sound_environment.ambient_sound_level");

                try
                {
                    await this.mfdServiceManager
                        .UnsubscribeEventAsync(
                            sessionId, port, new IMfDEventDeclaration[] { desiredAmbientNoiseLevelEvent })
                        .ConfigureAwait(false);
                }
                catch (OperationCanceledException)
                {
                    operationSucceeded = false;
                    this.Log()
                    .Info($"{nameof(this.TryStopSoundLevelMeterAsync)} " +
                          $"UnsubscribeEventAsync failed for medium session {sessionId} on port {port}, non- critical failure");
                }
                catch (InvalidOperationException ioe)
                {
                    operationSucceeded = false;
                    this.Log()
                        .Warn($"{nameof(this.TryStopSoundLevelMeterAsync)} " +
                                $"UnsubscribeEventAsync failed for medium session {sessionId} on port {port}, non- critical failure or redundant call",
                                ioe);
                }
                catch (Exception ce)
                {
                    this.Log()
                        .Fatal($"{nameof(this.TryStopSoundLevelMeterAsync)} " +
                                $"UnsubscribeEventAsync failed for medium session {sessionId} on port {port}",
                                ce);
                    // Rethrown to the outer catch, which logs it a second time before rethrowing.
                    throw;
                }

                // Build and execute operation
                IMfDOperationDeclaration stopSoundLevelMeterOperation;
                stopSoundLevelMeterOperation =
                    catalog.FindOperationWithPath("sound_environment.stop_sound_level_meter");

                IMfDServiceOperationPackageBuilder builder;
                builder = this.mfdServiceManager.CreateServiceOperationPackageBuilder(sessionId, port);
                // The stop operation takes no parameters.
                builder.AddOperation(stopSoundLevelMeterOperation, new Dictionary<string, object> { }, out _);

                IMfDServiceOperationPackage op;
                op = builder.Build();
                try
                {
                    await this.mfdServiceManager
                        .ExecuteAsync(sessionId, port, op)
                        .ConfigureAwait(false);
                }
                catch (OperationCanceledException)
                {
                    operationSucceeded = false;
                    this.Log()
                        .Info($"{nameof(this.TryStopSoundLevelMeterAsync)} " +
                                $"ExecuteAsync failed for medium session {sessionId} on port {port}, non- critical failure");
                }
                catch (Exception ce)
                {
                    operationSucceeded = false;
                    this.Log().Fatal(
                        $"{nameof(this.TryStopSoundLevelMeterAsync)} " +
                        $"ExecuteAsync failed for medium session {sessionId} on port {port}",
                        ce);
                    throw;
                }

                // Deactivate noise level meter service
                try
                {
                    await this.mfdServiceManager
                        .DeactivateAsync(sessionId, port, MfDServiceFeatureContext.NoiseLevelMeter.Name);
                }
                catch (OperationCanceledException)
                {
                    operationSucceeded = false;
                    this.Log()
                        .Info($"{nameof(this.TryStopSoundLevelMeterAsync)} " +
                                $"DeactivateAsync failed for medium session {sessionId} on port {port}, non- critical failure");
                }
                catch (Exception ce)
                {
                    operationSucceeded = false;
                    this.Log().Fatal(
                        $"{nameof(this.TryStopSoundLevelMeterAsync)} " +
                        $"DeactivateAsync failed for medium session {sessionId} on port {port}",
                        ce);
                    throw;
                }

                return operationSucceeded;
            }
            catch (OperationCanceledException)
            {
                // Reached only by cancellation from steps outside the inner try blocks.
                return false;
            }
            catch (Exception ce)
            {
                this.Log().Fatal(
                    $"{nameof(this.TryStopSoundLevelMeterAsync)} " +
                    $"sound_environment.stop_sound_level_meter failed for medium session {sessionId} on port {port}",
                    ce);
                throw;
            }
        }

        // Re-executes the start operation on a service that is already activated, without
        // subscribing again. A non-activated service is not activated here; false is returned
        // instead.
        public async Task<bool> TryRestartSoundLevelMeterAsync(string sessionId, string port)
        {
            try
            {
                // Stamped first, so the 4000 ms gate closes as soon as a restart begins. This
                // holds back further restart requests while this one runs.
                this.svcInfo.UpdateServiceIsRestartedStart(sessionId, port, this.dateTimeProvider.Now);

                if (!this.mfdServiceManager.IsActivated(sessionId, port, MfDServiceFeatureContext.NoiseLevelMeter.Name))
                {
                    return false;
                }
                else
                {
                    IMfDServiceCatalog catalog =
                        this.mfdServiceManager.GetServiceCatalog(sessionId, port);

                    // Build and execute operation
                    IMfDServiceOperationPackage op = BuildOperation(catalog, sessionId, port);
                    await this.mfdServiceManager
                        .ExecuteAsync(sessionId, port, op)
                        .ConfigureAwait(false);
                    return true;
                }
            }
            catch (OperationCanceledException)
            {
                return false;
            }
            catch (Exception ce)
            {
                this.Log().Fatal(
                    $"{nameof(this.TryRestartSoundLevelMeterAsync)} " +
                    $"failed for medium session {sessionId} on port {port}",
                    ce);
                throw;
            }
            finally
            {
                // The finish stamp is written on every exit path, including the false returns and
                // rethrown exceptions.
                this.svcInfo.UpdateServiceIsRestartedDone(sessionId, port, this.dateTimeProvider.Now);
            }
        }

        // Never throws, because the bare catch turns any failure into -1. For example, with a
        // reading stored at t=0, a call at t=800 ms returns it and a call at t=1500 ms returns -1.
        // If the last restart stamp is also at least 4000 ms old, a call at t=4500 ms launches a
        // background restart and still returns -1.
        public double GetBackgroundNoiseLevel(string sessionId, string port)
        {
            // Just in case
            double result = GetBackgroundNoiseLevelDefaultResult;
            // This one timestamp is used for both the cache lookup and the age check.
            // IsServiceRestartRequired reads the clock itself.
            DateTime now = this.dateTimeProvider.Now;
            try
            {
                // Restart the service on specific conditions
                bool svcRestartRequired = this.IsServiceRestartRequired(sessionId, port);
                if (svcRestartRequired)
                {
                    // The restart runs in the background. This call does not wait, and it answers
                    // from the cache as it is now.
                    this.RunRestartBgk(sessionId, port);
                }

                // Attempt to fetch from cache...
                string sessionPortCacheKey = this.CacheKeyFromSessionPort(sessionId, port);
                CachedNoiseLevelEntry entry = this.inSituAudiometryManagerCacheObject.GetLastMeasuredBackgroundNoiseLevel(sessionPortCacheKey, now);
                if (this.IsLastMeasutredCacheEntryAgeValid(entry, now))
                {
                    result = entry.ResultValue;
                }
                else
                {
                    result = GetBackgroundNoiseLevelDefaultResult;
                }
            }
            catch
            {
                result = GetBackgroundNoiseLevelDefaultResult;
            }

            return result;
        }

        public void ActivationStateChanged(string sessionId, string port, ActivationState activationState)
        {
            this.Log().Debug($"ActivationStateChanged received event {nameof(this.ActivationStateChanged)}: activationState=" + activationState.ToString());
        }

        // Communication errors are only logged and trigger no restart or cache change.
        public void CommunicationError(string sessionId, string port, string errorId, string infoMessage, bool recoverable)
        {
            this.Log().Debug($"{nameof(this.CommunicationError)} received event {nameof(this.CommunicationError)}: " +
                $"errorId=[{errorId}] infoMessage=[{infoMessage}] recoverable=[{recoverable}]");
        }

        /// <summary>
        /// Event callback, updates the cached noise level for the session and port
        /// </summary>
        public void EventReceived(string sessionId, string port, MfdServiceEvent notification)
        {
            // Only the ambient_sound_level event is handled; other notifications are ignored.
            if (notification.Name.Equals("sound_environment.ambient_sound_level"))
            {
                // Update cache for this particular session and port combination
                string sessionPortCacheKey = this.CacheKeyFromSessionPort(sessionId, port);
                this.inSituAudiometryManagerCacheObject.SetBackgroundNoiseLevelBusy(sessionPortCacheKey, true);

                // If the level arrives as a floating value, Convert.ToInt32 rounds half to even,
                // so 42.5 becomes 42 and 43.5 becomes 44.
                int result = Convert.ToInt32(notification.Output["level"]);
                DateTime now = this.dateTimeProvider.Now;
                // The timestamp is taken on receipt. The 1000 ms freshness check and the 4000 ms
                // outage check both measure from it.
                this.inSituAudiometryManagerCacheObject.SetLastMeasuredBackgroundNoiseLevel(sessionPortCacheKey, result, now);
            }
        }

        /// <summary>
        /// Creation of a cache key for the unique session/port combination
        /// </summary>
        private string CacheKeyFromSessionPort(string sessionId, string portId)
        {
            // Session "s1" with port "left" gives "new:s1:left". The nested state class builds the
            // same key, so the cache and the restart timestamps line up per session and port.
            return "new:" + sessionId + ":" + portId;
        }

        /// <summary>
        /// Decide whether a cache entry can be used, measured relative to a given current point. in time.
        /// </summary>
        private bool IsLastMeasutredCacheEntryAgeValid(CachedNoiseLevelEntry cachedEntry, DateTime timeNow)
        {
            // Strictly greater than 1000 ms rejects the entry, so an age of exactly 1000 ms is
            // still valid.
            if ((timeNow - cachedEntry.ResultUpdatedTime).TotalMilliseconds > maxAcceptedNoiseLevelDelayMs)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Process a serious loss of update of background measurements, measured relative to a given current point. in time.
        /// </summary>
        private bool IfCacheEntryAgeIndicatesServiceOutage(CachedNoiseLevelEntry cachedEntry, DateTime timeNow)
        {
            // An age strictly over 4000 ms counts as an outage.
            if ((timeNow - cachedEntry.ResultUpdatedTime).TotalMilliseconds > LongMissingUpdateSvcRestartTimeoutMs)
            {
                return true;
            }
            return false;
        }

        // A restart needs a recorded restart stamp at least 4000 ms old. Then either the reading
        // is over 4000 ms old, or the stamp is at least 30000 ms old. Without any stamp the answer
        // is always false. For example, with the stamp at t=0 and a reading at t=2000, t=5000
        // gives false, while t=6500 gives true because the reading is then 4500 ms old.
        public bool IsServiceRestartRequired(string sessionId, string port)
        {
            bool svcRestartRequired = false;

            DateTime timeNow = this.dateTimeProvider.Now;
            string sessionPortCacheKey = this.CacheKeyFromSessionPort(sessionId, port);
            CachedNoiseLevelEntry entry = this.inSituAudiometryManagerCacheObject.GetLastMeasuredBackgroundNoiseLevel(sessionPortCacheKey, timeNow);

            if (this.svcInfo.IsRestartAllowedAfterMinimalDelay(sessionId, port, timeNow))
            {
                if (this.IfCacheEntryAgeIndicatesServiceOutage(entry, timeNow))
                {
                    svcRestartRequired = true;
                }
                if (this.svcInfo.IfPeriodicRestartRequired(sessionId, port, timeNow))
                {
                    svcRestartRequired = true;
                }
            }
            return svcRestartRequired;
        }

        // Queues the restart on the task service and blocks that background work, not the caller,
        // on .Result until the restart finishes; the outcome is only logged.
        private void RunRestartBgk(string sessionId, string port)
        {
            this.taskService.Run(() =>
            {
                bool result = this.TryRestartSoundLevelMeterAsync(sessionId, port).Result;
                this.Log().Debug($"{nameof(this.TryRestartSoundLevelMeterAsync)} called for medium session {sessionId} on port {port} result: {(result ? "SUCCEEDED" : "FAILED")} ");
            });
        }

        // Keeps one timestamp per session/port key. Restart start and finish write the same entry,
        // so only the latest of the two is kept.
        private class BackgroundNoiseLevelServiceStateInfo
        {
            private ConcurrentDictionary<string, DateTime> lastRestartInfo;

            public BackgroundNoiseLevelServiceStateInfo()
            {
                this.lastRestartInfo = new ConcurrentDictionary<string, DateTime>();
            }

            public bool IfPeriodicRestartRequired(string sessionId, string port, DateTime timeNow)
            {
                bool result = false;
                string cacheKey = this.CacheKeyFromSessionPort(sessionId, port);
                DateTime lastRestart;
                if (this.lastRestartInfo.TryGetValue(cacheKey, out lastRestart))
                {
                    // Without a stamp the answer is false. Otherwise a restart is due once 30000
                    // ms or more have passed.
                    result = (timeNow - lastRestart).TotalMilliseconds >= UnconditionalSvcRestartTimeoutMs;
                }
                return result;
            }

            public bool IsRestartAllowedAfterMinimalDelay(string sessionId, string port, DateTime timeNow)
            {
                bool result = false;
                string cacheKey = this.CacheKeyFromSessionPort(sessionId, port);
                DateTime lastRestart;
                if (this.lastRestartInfo.TryGetValue(cacheKey, out lastRestart))
                {
                    // An absent key keeps the gate closed, so restarts are only possible after a
                    // start or restart has been stamped.
                    result = (timeNow - lastRestart).TotalMilliseconds >= LongMissingUpdateSvcRestartTimeoutMs;
                }
                return result;
            }

            public void UpdateServiceIsRestartedStart(string sessionId, string port, DateTime timeNow)
            {
                string cacheKey = this.CacheKeyFromSessionPort(sessionId, port);
                // AddOrUpdate stores timeNow whether or not the key already exists.
                this.lastRestartInfo.AddOrUpdate(cacheKey, timeNow, (x, y) => timeNow);
            }

            public void UpdateServiceIsRestartedDone(string sessionId, string port, DateTime timeNow)
            {
                string cacheKey = this.CacheKeyFromSessionPort(sessionId, port);
                // Has exactly the same effect as the start update, since the map does not tell
                // start and finish apart.
                this.lastRestartInfo.AddOrUpdate(cacheKey, timeNow, (x, y) => timeNow);
            }

            private string CacheKeyFromSessionPort(string sessionId, string portId)
            {
                return "new:" + sessionId + ":" + portId;
            }
        }
    }
}
