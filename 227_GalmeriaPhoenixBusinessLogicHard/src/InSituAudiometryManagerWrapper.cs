/*
 * Forwards in-situ audiometry calls to the HalAccessFacade service through the action queue, keyed
 * by session and port, and adds a cache for background noise readings. Activation clears that
 * cache and returns the task produced by the queued function. Tone and talk-over commands are
 * queued with a blocking wait and answered at once with a completed task. A noise-level request
 * sets a per-port busy flag and queues one service measurement, whose result goes into the cache
 * and whose finally block clears the flag. It then returns a task that reads the cache: the stored
 * value if it is at most 1000 ms old, otherwise -1.
 */
using System;
using System.Threading.Tasks;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.ActionQueue;
using Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade.Common;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade
{
    [Export("ServiceWrapper", typeof(IInSituAudiometryManager), IsSingleton = true)]
    internal class InSituAudiometryManagerWrapper : ServiceWrapperBase<IInSituAudiometryManager>, IInSituAudiometryManager, ILoggable
    {
        /// <summary>
        /// Set from the optional constructor argument, so it is null when no logger was injected.
        /// </summary>
        public ILogging Logging { get; private set; }

        /// <summary>
        /// Cache injected through the constructor, where busy flags and results persist between
        /// calls, keyed by PortContext strings.
        /// </summary>
        IInSituAudiometryManagerCache NoiseLevelCache;
        /// <summary>
        /// Clock used both to stamp stored results and to measure their age, so both sides use the
        /// same time source.
        /// </summary>
        IDateTimeProvider DateTimeProvider;
        /// <summary>
        /// Age limit in milliseconds; a cached result older than this is treated as stale.
        /// </summary>
        private const int maxAcceptedNoiseLevelDelayMs = 1000;
        
        [ImportingConstructor]
        public InSituAudiometryManagerWrapper(
            IActionQueue actionQueue,
            [Instance("HalAccessFacade")] IInSituAudiometryManager service,
            IInSituAudiometryManagerCache resultCache,
            IDateTimeProvider dateTimeProvider,
            [Instance(IsOptional = true)] ILogging<InSituAudiometryManagerWrapper> logging = null
            )
            : base(actionQueue, service)
        {
            NoiseLevelCache = resultCache;
            DateTimeProvider = dateTimeProvider;
            Logging = logging;
        }

        public Task ActivateAsync(string sessionId, string port, IInSituAudiometryCallbacks callbacks)
        {
            string methodName = Utils.LogCall(this, nameof(ActivateAsync), sessionId, port);

            // Clears the cache for every key, not only this port. This happens on the calling
            // thread, before activation is queued.
            ClearBackgroundNoiseLevelCache();

            Func<Task> runAction = () =>
            {
                Task task = Service.ActivateAsync(sessionId, port, callbacks);
                return WaitTask(this, task, methodName);
            };


            // The Result of what QueueFunction returns is the Task handed back to the caller.
            return ActionQueue.QueueFunction(
                PortContext(sessionId, port),
                runAction,
                nameof(ActivateAsync)
                ).Result;
        }

        public Task DeactivateAsync(string sessionId, string port)
        {
            string methodName = Utils.LogCall(this, nameof(DeactivateAsync), sessionId, port);

            Func<Task> runAction = () =>
            {
                Task task = Service.DeactivateAsync(sessionId, port);
                return WaitTask(this, task, methodName);
            };

            return ActionQueue.QueueFunction(
                PortContext(sessionId, port),
                runAction,
                nameof(DeactivateAsync)
            ).Result;
        }

        public Task StartPureToneAsync(string sessionId, string port, double signalLevel, double frequency)
        {
            string methodName = Utils.LogCall(this, nameof(StartPureToneAsync), sessionId, port);

            // Every tone and talk-over method has this shape. BlockingWaitTask runs inside the
            // queued action, and the method returns Task.CompletedTask straight away, so awaiting
            // it says nothing about whether the command has run or failed.
            Action action = () =>
            {
                Task task = Service.StartPureToneAsync(sessionId, port, signalLevel, frequency);
                BlockingWaitTask(this, task, methodName);
            };
            ActionQueue.QueueAction(PortContext(sessionId, port), action, nameof(StartPureToneAsync));
            return Task.CompletedTask;
        }

        public Task StartPulsedTonesAsync(string sessionId, string port, double signalLevel, double frequency)
        {
            string methodName = Utils.LogCall(this, nameof(StartPulsedTonesAsync), sessionId, port);

            Action action =
                 () =>
                {
                    Task task = Service.StartPulsedTonesAsync(sessionId, port, signalLevel, frequency);
                    BlockingWaitTask(this, task, methodName);
                };
            ActionQueue.QueueAction(PortContext(sessionId, port), action, nameof(StartPulsedTonesAsync));
            return Task.CompletedTask;
        }

        public Task StartSinglePulsedToneAsync(string sessionId, string port, double signalLevel, double frequency)
        {
            string methodName = Utils.LogCall(this, nameof(StartSinglePulsedToneAsync), sessionId, port);

            Action action =
                 () =>
                {
                    Task task = Service.StartSinglePulsedToneAsync(sessionId, port, signalLevel, frequency);
                    BlockingWaitTask(this, task, methodName);
                };
            ActionQueue.QueueAction(PortContext(sessionId, port), action, nameof(StartSinglePulsedToneAsync));
            return Task.CompletedTask;
        }

        public Task StopTonesAsync(string sessionId, string port)
        {
            string methodName = Utils.LogCall(this, nameof(StopTonesAsync), sessionId, port);
        
            Action action =
                 () =>
                {
                    Task task = Service.StopTonesAsync(sessionId, port);
                    BlockingWaitTask(this, task, methodName);
                };
            ActionQueue.QueueAction(PortContext(sessionId, port), action, nameof(StopTonesAsync));
            return Task.CompletedTask;
        }

        public Task StartTalkOverAsync(string sessionId, string port)
        {
            string methodName = Utils.LogCall(this, nameof(StartTalkOverAsync), sessionId, port);
        
            Action action =
                 () =>
                {
                    Task task = Service.StartTalkOverAsync(sessionId, port);
                    BlockingWaitTask(this, task, methodName);
                };
            ActionQueue.QueueAction(PortContext(sessionId, port), action, nameof(StartTalkOverAsync));
            return Task.CompletedTask;
        }

        public Task StopTalkOverAsync(string sessionId, string port)
        {
            string methodName = Utils.LogCall(this, nameof(StopTalkOverAsync), sessionId, port);        
            Action action =
                 () =>
                {
                    Task task = Service.StopTalkOverAsync(sessionId, port);
                    BlockingWaitTask(this, task, methodName);
                };
            ActionQueue.QueueAction(PortContext(sessionId, port), action, nameof(StopTalkOverAsync));
            return Task.CompletedTask;
        }

        private void ClearBackgroundNoiseLevelCache()
        {
            NoiseLevelCache.Clear();
        }

        public Task<double> GetBackgroundNoiseLevelAsync(string sessionId, string port)
        {
            string methodName = Utils.LogCall(this, nameof(GetBackgroundNoiseLevelAsync), sessionId, port);

                // Busy state is tracked per PortContext string, so two ports of one session can
                // each have a request outstanding.
                bool isBusy = NoiseLevelCache.IsBackgroundNoiseLevelBusy(PortContext(sessionId, port));
            
            if (isBusy == false)
            {
                // Enable updates of result for current Port. Notification will update cache.
                NoiseLevelCache.SetBackgroundNoiseLevelBusy(PortContext(sessionId, port), true);

                // request new result from HAL and save result in cache upon completion
                Func<Task> implFunc = async () =>
                {
                    Task<double> realTask = Service.GetBackgroundNoiseLevelAsync(sessionId, port);
                    try
                    {
                        await WaitTask(this, realTask, methodName);

                        // The value is stored only when the service task reports completion after
                        // WaitTask returns. For example, a reading of -3.5 is stored as 0.
                        if (realTask.IsCompleted)
                        {
                            // Save last mesaured value in cache
                            // Note: setting negative values to zero
                            //       since getter method GetBackgroundNoiseLevelAsync is called by 
                            //       an indivdual client without knowing if this value is used for another client
                            //       caller is unaware about other uses of this interface. This is a mix of concern.
                            //       There is no supported way to set noise level to -1. if client is ignoring the result.
                            NoiseLevelCache.SetLastMeasuredBackgroundNoiseLevel(PortContext(sessionId, port), realTask.Result < 0 ? 0 : realTask.Result, DateTimeProvider.Now);
                        }
                    }
                    catch     // Avoid this to interrupt the ActionQueue
                    {
                        // Exceptions from waiting or storing are caught and passed to
                        // HandleException with the service task, so nothing is cached for this
                        // attempt.
                        HandleException(this, realTask, methodName);
                    }
                    finally
                    {
                        // Runs on success and failure alike. The key stays in the busy map with
                        // false, so the next call queues a new request and a later result for this
                        // port is still accepted.
                        NoiseLevelCache.SetBackgroundNoiseLevelBusy(PortContext(sessionId, port), false);
                    }
                };

                // Queued on the session context, not the port context, and the token is not
                // awaited. The method goes on to read the cache without waiting for this
                // measurement, so it may see an older value or -1.
                ActionQueue.QueueAsyncAction(SessionContext(sessionId), implFunc, nameof(GetBackgroundNoiseLevelAsync));
            }
            else
            {
                // While a request is pending, only the cache read below is done.
                this.Log().Info($"GetBackgroundNoiseLevelAsync skipped...");
            }

            // Return cached noise level if a valid value available. -1 if no valid intput available.
            // We need the result to have positive values only to not break the UI (only positive values make sense in dB)
            Task<double> resultTask = Task.Factory.StartNew<double>( 
                () =>
                {
                    // For a missing key the cache returns -1 stamped with the current time, so the
                    // age check passes and -1 is returned.
                    CachedNoiseLevelEntry entry = NoiseLevelCache.GetLastMeasuredBackgroundNoiseLevel(PortContext(sessionId, port), DateTimeProvider.Now);
                    // Now is read a second time here, so the age is measured from this later
                    // reading.
                    TimeSpan diff = DateTimeProvider.Now - entry.ResultUpdatedTime;
                    // Example: a value stored at 10.0 s and read at 10.6 s is 600 ms old and is
                    // returned; read at 11.2 s it is 1200 ms old and -1 is returned.
                    if (diff.TotalMilliseconds > maxAcceptedNoiseLevelDelayMs)
                    {
                        // last value too old / never measured
                        return -1;
                    }
                    else
                    {
                        return entry.ResultValue;
                    }
                });
            return resultTask;
        }
    }
}
