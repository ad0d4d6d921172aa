// using Syrora.MpHal.FeedbackPathAnalyzerManagerInterface;
using Newtonsoft.Json;
using Galmeria.Phoenix;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.ActionQueue;
using Galmeria.Phoenix.BusinessLogic.FeedbackPathAnalyzer;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.HalDataTypes;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade.Common;

namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade
{
    /// <summary>
    /// Wraps the injected feedback-path analyzer service so that its calls run through the action
    /// queue under the session's context. Background-noise readings are cached per port context in
    /// two static dictionaries. One holds a flag that stops a second measurement being queued while
    /// one is pending; the other holds the last value with its timestamp.
    /// GetBackgroundNoiseLevelAsync queues a fresh measurement when none is pending and answers at
    /// once from the cache. Start and stop are queued and return before they run.
    /// </summary>
    [Export("ServiceWrapper", new Type[] { typeof(IFeedbackPathAnalyzerManager) }, IsSingleton = true)]
    internal class FeedbackPathAnalyzerManagerWrapper : ServiceWrapperBase<IFeedbackPathAnalyzerManager>, IFeedbackPathAnalyzerManager, ILoggable
    {
        // Keyed by PortContext(sessionId, port), and a missing key reads as not busy. The flag is
        // set just before a measurement is queued and cleared in that measurement's continuation.
        static ConcurrentDictionary<string, bool> backgroundNoiseLevelBusy = new ConcurrentDictionary<string, bool>();
        // Entries are only replaced in this class, never removed, so whether a reading is still
        // usable is judged from TakenAt when it is read.
        static ConcurrentDictionary<string, NoiseMeasurement> lastMeasuredBackgroundNoiseLevel = new ConcurrentDictionary<string, NoiseMeasurement>();

        // Gives both the timestamps stored with readings and the current time used for the
        // one-second freshness check, so both come from the same clock.
        IDateTimeProvider dateTimeProvider;

        public ILogging Logging { get; private set; }

        [ImportingConstructor]
        internal FeedbackPathAnalyzerManagerWrapper(
            IActionQueue actionQueue,
            [Instance("HalAccessFacade")] IFeedbackPathAnalyzerManager service,
            IDateTimeProvider dateTimeProvider,
            [Instance(IsOptional = true)] ILogging<FeedbackPathAnalyzerManagerWrapper> logging = null
            ) : base(actionQueue, service)
        {
            this.dateTimeProvider = dateTimeProvider;
            // Logging is optional at composition and may be null here.
            this.Logging = logging;
        }

        private class NoiseMeasurement
        {
            public DateTime TakenAt {get;set;}
            public double Value { get; set; }
        }

        // Returns null when no reading has been stored for this port context yet; the caller turns
        // that into a level of zero.
        private static NoiseMeasurement GetLastMeasuredBackgroundNoiseLevel(string sessionId, string port)
        {
            string portContext = PortContext(sessionId, port);
            if (!lastMeasuredBackgroundNoiseLevel.TryGetValue(portContext, out NoiseMeasurement state))
            {
                return null;
            }
            return state;
        }

        private static void SetLastMeasuredBackgroundNoiseLevel(string sessionId, string port, double value, DateTime dateTime)
        {
            string portContext = PortContext(sessionId, port);
            // Both the add and the update paths store a new NoiseMeasurement instead of changing
            // the existing one, so a reader already holding an entry keeps a matching value and
            // time.
            lastMeasuredBackgroundNoiseLevel.AddOrUpdate(portContext, new NoiseMeasurement() { Value = value, TakenAt = dateTime }, (s, d) => { return new NoiseMeasurement { Value = value, TakenAt = dateTime }; });
        }


        private static bool IsBackgroundNoiseLevelBusy(string sessionId, string port)
        {
            string portContext = PortContext(sessionId, port);
            if (!backgroundNoiseLevelBusy.TryGetValue(portContext, out bool isBusy))
            {
                isBusy = false;
            }
            return isBusy;
        }

        private static void SetBackgroundNoiseLevelBusy(string sessionId, string port, bool value)
        {
            string portContext = PortContext(sessionId, port);
            backgroundNoiseLevelBusy.AddOrUpdate(portContext, value, (s, d) => { return value; });
        }

        public Task<double> GetBackgroundNoiseLevelAsync(string sessionId, string port)
        {
            string methodName = this.LogCall(nameof(GetBackgroundNoiseLevelAsync), sessionId, port);

            // While a measurement is pending for this port context, no new one is queued and the
            // call only reports the cached value.
            if (!IsBackgroundNoiseLevelBusy(sessionId, port))
            {
                SetBackgroundNoiseLevelBusy(sessionId, port, true);

                this.ActionQueue.QueueFunction(SessionContext(sessionId),
                    async () =>
                    {
                        Task task = Service.GetBackgroundNoiseLevelAsync(sessionId, port)
                            .ContinueWith(backgroundNoiseTask =>
                            {
                                try
                                {
                                    // Cleared before Result is read, so a failed measurement does
                                    // not leave the port marked busy and block every later
                                    // request.
                                    SetBackgroundNoiseLevelBusy(sessionId, port, false);

                                    // IsCompleted is also true for faulted or cancelled tasks, so
                                    // Result is read in those cases too. It then rethrows the
                                    // failure as an AggregateException, which the catch clauses
                                    // below handle.
                                    if (backgroundNoiseTask.IsCompleted)
                                    {
                                        SetLastMeasuredBackgroundNoiseLevel(sessionId, port, backgroundNoiseTask.Result, dateTimeProvider.Now);
                                    }
                                }
                                catch (AggregateException ex) when (ex.InnerExceptions.Any(iex => iex.GetType().FullName == "Syrora.MpHal.MetaxRuntimeModel.WorkflowActivityException"))
                                {
                                    // A failure whose inner exception matches the
                                    // workflow-activity type name cancels everything still queued
                                    // for this session. Any other failure goes to HandleException.
                                    ActionQueue.CancelAll(SessionContext(sessionId));
                                }
                                catch
                                {
                                    HandleException(this, backgroundNoiseTask, methodName);
                                }
                            });
                        await WaitTask(this, task, methodName);
                        // The queue entry's own result is not used; the measured value reaches
                        // callers only through the cache.
                        return 0d;
                    },
                    nameof(GetBackgroundNoiseLevelAsync));
            }
            else
            {
                this.Log().Info("GetBackgroundNoiseLevelAsync skipped...");
            }

            // Runs without waiting for the queued measurement, so it may report an earlier reading
            // instead of the one just requested. A reading stored 400 ms ago is returned as is,
            // while one stored 1200 ms ago gives 0.
            return Task.Factory.StartNew(() => 
            {
                var lastMeasuredLevel = GetLastMeasuredBackgroundNoiseLevel(sessionId, port);
                // Do not report background noise level if latest measurement is too old
                if (lastMeasuredLevel == null)
                {
                    return 0;
                }
                else
                {
                    TimeSpan elapsed = this.dateTimeProvider.Now - lastMeasuredLevel.TakenAt;
                    if (elapsed.TotalMilliseconds > 1000)
                    {
                        return 0;
                    }
                    else
                    {
                        return lastMeasuredLevel.Value;
                    }
                }
            });
        }

        public Task<Dictionary<string,string>> GetFeedbackRiskIndicationAsync(string sessionId, params string[] ports)
        {
            // Result blocks the caller until the queued entry has run and produced the service's
            // task. That inner task is then returned without being awaited.
            return this.ActionQueue.QueueFunction(SessionContext(sessionId),
                () => { return Service.GetFeedbackRiskIndicationAsync(sessionId, ports); },
                nameof(GetFeedbackRiskIndicationAsync)).Result;
        }

        public Task StartAsync(string sessionId, AnalyzerSettings[] settings, IFeedbackPathAnalyzerCallbacks callbacks)
        {
            string methodName = this.LogCall(nameof(StartAsync), sessionId);

            var boundFunction = new Func<Task>(async () =>
            {
                Task task = Service.StartAsync(sessionId, settings, callbacks);
                await WaitTask(this, task, methodName);
            });

            this.ActionQueue.QueueFunction(SessionContext(sessionId), boundFunction, nameof(StartAsync));

            // Returns an already completed task, so the caller learns neither when the queued
            // start runs nor whether it failed.
            return Task.CompletedTask;
        }

        public Task StopAsync(string sessionId)
        {
            string methodName = this.LogCall(nameof(StopAsync), sessionId);

            var boundFunction = new Func<Task>(async () =>
            {
                Task task = Service.StopAsync(sessionId);
                await WaitTask(this, task, methodName);
            });

            this.ActionQueue.QueueFunction(SessionContext(sessionId), boundFunction, nameof(StopAsync));

            // As with StartAsync, completion here only means the stop was queued.
            return Task.CompletedTask;
        }
    }
}
