/*
 * Queues detected ports into a dataflow block and, for each one, creates and runs an instrument
 * identification flow, with as many ports handled at once as the medium parameters allow (one by
 * default). A one-slot semaphore keeps posting, waiting and stopping from overlapping, and every
 * release first checks that disposal has not run. On wireless media a port whose flow found no
 * instrument is re-posted after 200 ms, up to the retry limit. Processing ends when the
 * advertisement limit, StopAdvertisementsAsync or Dispose completes the block, and
 * WaitForDetectionCompletion waits for that end.
 */
using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;
using System.Threading.Tasks.Dataflow;
using Syrora.MpHal.ChipService;
using Syrora.MpHal.HIConnectionManager.Identification;
using Syrora.MpHal.LoggingInterface;

namespace Syrora.MpHal.HIConnectionManager
{
    public class PortAdvertisementCallback : IPortAdvertisementCallback
    {
        private readonly IInstrumentIdentificationFlowFactory identificationFlowFactory;
        private readonly ILogger logger;
        private readonly CancellationToken cancellationToken;
        private readonly IDetectionEventCallbackHandler detectionEventCallbackHandler;
        private readonly string sessionId;
        private readonly MediumParameters mediumParameters;
        /// <summary>
        /// Each queued item carries the logging scope captured when it was posted, so the handler
        /// can log under the poster's context even though it runs later.
        /// </summary>
        private readonly ActionBlock<(AdvertiseInformation, LoggingScope?)> advertisements;
        /// <summary>
        /// With a count of one, AddPortAsync, WaitForDetectionCompletion and
        /// StopAdvertisementsAsync hold it one at a time; Dispose disposes it, so releases are
        /// skipped once disposed is set.
        /// </summary>
        private readonly SemaphoreSlim detectedPortsSemaphore = new(1);
        /// <summary>
        /// Set by the continuation on the block's completion, after its log line; continuations run
        /// asynchronously so awaiters are not resumed inside SetResult.
        /// </summary>
        private readonly TaskCompletionSource<bool> advertisementCompletionSource = new(TaskCreationOptions.RunContinuationsAsynchronously);
        /// <summary>
        /// One performance sensor per port, created when the port is first queued and reused across
        /// its retries, so all its steps land on the same sensor.
        /// </summary>
        private readonly ConcurrentDictionary<string, IPerformanceSensor> timings = new();
        
        /// <summary>
        /// Counts handler runs whose flow finished without throwing, whether or not an instrument
        /// was found; changed only through Interlocked.
        /// </summary>
        private int numberOfAdvertisements;
        /// <summary>
        /// Zero means no limit; otherwise the block is completed once this many handler runs have
        /// finished.
        /// </summary>
        private readonly int stopAfterNumberOfAdvertisements;
        private bool disposed;
        private bool disposing;
        /// <summary>
        /// Count is raised before the check, so a port is handled at most ten times: Count 0
        /// through 9, with the tenth miss raising it to 10 and ending retries.
        /// </summary>
        private const int MaxNumberOfRetries = 10;

        public PortAdvertisementCallback(IInstrumentIdentificationFlowFactory instrumentIdentificationFlowFactory, ILoggerProvider loggerProvider,
            string sessionId, IDetectionEventCallbackHandler detectionEventCallbackHandler, MediumParameters mediumParameters, CancellationToken cancellationToken):
        this(instrumentIdentificationFlowFactory, loggerProvider, sessionId, detectionEventCallbackHandler, mediumParameters, 0, cancellationToken)
        {
        }

        public PortAdvertisementCallback(IInstrumentIdentificationFlowFactory instrumentIdentificationFlowFactory, ILoggerProvider loggerProvider,
            string sessionId, IDetectionEventCallbackHandler detectionEventCallbackHandler, MediumParameters mediumParameters, int stopAfterNumberOfAdvertisements, CancellationToken cancellationToken)
        {
            identificationFlowFactory = instrumentIdentificationFlowFactory;
            logger = loggerProvider?.GetLogger(GetType().ToString());
            this.detectionEventCallbackHandler = detectionEventCallbackHandler;
            this.sessionId = sessionId;
            this.mediumParameters = mediumParameters;
            this.stopAfterNumberOfAdvertisements = stopAfterNumberOfAdvertisements;
            this.cancellationToken = cancellationToken;

            advertisements =
                new ActionBlock<(AdvertiseInformation, LoggingScope?)>(HandleAdvertisementInformation,
                    new ExecutionDataflowBlockOptions
                    {
                        MaxDegreeOfParallelism = mediumParameters.MaxConnectionsWhileDetecting ?? 1,
                    });

            // Runs whichever way the block ends, normally, faulted or cancelled, so the completion
            // source is set in each case.
            advertisements.Completion.ContinueWith(t =>
                {
                    if (t.IsFaulted)
                    {
                        logger?.Warn("The port advertisement processing task has stopped with an error.", t.Exception?.Flatten());
                    }
                    else
                    {
                        logger?.Debug(() => "The port advertisement processing task has stopped.");
                    }

                    advertisementCompletionSource.SetResult(true);
                },
                TaskScheduler.Default);
        }

        /// <summary>
        /// Queues a new advertisement with IsBonded false and a retry count of 0; the returned task
        /// ends once it is queued, not once it is identified.
        /// </summary>
        public Task PortDetected(string port)
        {
            return AddPortAsync(new AdvertiseInformation {Port = port});
        }

        /// <summary>
        /// Acquiring and releasing the semaphore first lets any post or stop already in progress
        /// finish, and a cancelled token skips that wait. It then returns only after the block has
        /// ended, which needs the advertisement limit, StopAdvertisementsAsync, Dispose or a fault.
        /// </summary>
        public async Task WaitForDetectionCompletion()
        {
            if (disposed || disposing)
            {
                return;
            }

            var acquired = false;
            try
            {
                // The semaphore is released only when this wait has acquired it.
                await detectedPortsSemaphore.WaitAsync(cancellationToken).ConfigureAwait(false);
                acquired = true;
            }
            catch (OperationCanceledException)
            {
            }
            finally
            {
                if (acquired && !disposed)
                {
                    detectedPortsSemaphore.Release();
                }
            }

            await CompletingPortAdvertisementAsync().ConfigureAwait(false);
        }

        /// <summary>
        /// Used for first detections and for retries; it returns without posting when disposal has
        /// started, when the token is cancelled while waiting for the semaphore, or when the block
        /// has already completed.
        /// </summary>
        private async Task AddPortAsync(AdvertiseInformation advertiseInformation)
        {
            if (disposed || disposing)
            {
                logger?.Warn(nameof(PortAdvertisementCallback) + ".AddPortAsync was called, but " + nameof(PortAdvertisementCallback) + " has already been disposed!");
                return;
            }

            try
            {
                await detectedPortsSemaphore.WaitAsync(cancellationToken).ConfigureAwait(false);
            }
            catch (OperationCanceledException)
            {
                return;
            }

            try
            {
                if (logger?.IsPerformanceSensorEnabled("HalPerformance.Detection") == true)
                {
                    var performanceSensor = timings.GetOrAdd(advertiseInformation.Port,
                        _ => logger.CreatePerformanceSensor(
                            "HalPerformance.Detection",
                            "HalDetectionSensor"));
                    performanceSensor.Step($"[Port:{advertiseInformation.Port}] Advertisement added to queue.");
                }

                // Once the block is completed, for example by the advertisement limit, new ports
                // and pending retries are dropped here.
                if (!advertisements.Completion.IsCompleted)
                {
                    advertisements.Post((advertiseInformation, logger?.GetScope()));
                }
            }
            finally
            {
                if (!disposed)
                {
                    detectedPortsSemaphore.Release();
                }
            }
        }

        /// <summary>
        /// Creates a fresh flow for every advertisement, retries included, and runs it on the port;
        /// exceptions from the flow are logged, except cancellation, which is dropped silently.
        /// </summary>
        private async Task HandleAdvertisementInformation((AdvertiseInformation Advertiseinformation, LoggingScope? Scope) input)
        {
            var advertiseInformation = input.Advertiseinformation;
            var scope = input.Scope;
            using (logger?.SetScopedContext(scope))
            using (logger?.CreatePerformanceSensor("HardwareAbstractionDetection",
                       $"{nameof(PortAdvertisementCallback)}.{nameof(HandleAdvertisementInformation)} [Port:{advertiseInformation.Port}]"))
            {
                var port = advertiseInformation.Port;
                if (logger?.IsPerformanceSensorEnabled("HalPerformance.Detection") == true &&
                    timings.TryGetValue(advertiseInformation.Port, out var performanceSensor))
                {
                    performanceSensor.Step($"[Port:{port}] Advertisement processing, and identification flow ({advertiseInformation.Count} retries).");
                }
                
                // Applied before every run, retries included, so a wireless retry waits this delay
                // on top of its 200 ms.
                if (mediumParameters.AdvertisementProcessDelay > 0)
                {
                    await Task.Delay((int)mediumParameters.AdvertisementProcessDelay, cancellationToken)
                        .ConfigureAwait(false);
                }

                var isInstrumentDetected = false;
                try
                {
                    var flow =
                        identificationFlowFactory.Create(sessionId, detectionEventCallbackHandler, cancellationToken,
                            advertiseInformation.IsBonded, mediumParameters.SupportsWireless);
                    using (logger?.CreatePerformanceSensor("HardwareAbstractionDetection",
                               $"{nameof(PortAdvertisementCallback)}.{nameof(HandleAdvertisementInformation)} flow.ExecuteAsync [Port:{advertiseInformation.Port}]"))
                    {
                        await flow.ExecuteAsync(port).ConfigureAwait(false);
                    }

                    isInstrumentDetected = flow.InstrumentDetected;
                    // Only on wireless media is a port's sensor finished here, and only once an
                    // instrument is found; other sensors stay in the map until
                    // DisposePerformanceSensors.
                    if (logger?.IsPerformanceSensorEnabled("HalPerformance.Detection") == true && mediumParameters.SupportsWireless)
                    {
                        if (isInstrumentDetected && timings.TryRemove(port, out performanceSensor))
                        {
                            performanceSensor.Step($"[Port:{port}] Identification flow complete.");
                            performanceSensor.Dispose();
                        }
                    }

                    // The counter is incremented atomically, so concurrent handlers keep every
                    // increment.
                    var currentNumberOfAdvertisements = Interlocked.Increment(ref numberOfAdvertisements);
                    // Example: with a limit of 3, the run that brings the count to 3 completes the
                    // block; items already queued still run, but AddPortAsync posts nothing
                    // further.
                    if (stopAfterNumberOfAdvertisements > 0 && currentNumberOfAdvertisements >= stopAfterNumberOfAdvertisements)
                    {
                        logger?.Debug(() => $"The maximum number of callbacks ({stopAfterNumberOfAdvertisements}) has been reached. Stopping detection.");
                        advertisements.Complete();
                    }
                }
                catch (Exception e)
                {
                    if (!(e is OperationCanceledException))
                    {
                        logger?.Warn("An exception was thrown during port advertisement.", e);
                    }
                }
                finally
                {
                    // The retry is scheduled but not awaited, so this handler returns and frees
                    // its slot in the block at once. The same AdvertiseInformation is reused,
                    // keeping IsBonded and the raised Count, and a token cancelled during the 200
                    // ms delay stops the continuation from running.
                    if (mediumParameters.SupportsWireless && !isInstrumentDetected)
                    {
                        Task.Delay(200, cancellationToken).ContinueWith(async _ =>
                            {
                                var retry = ++advertiseInformation.Count;
                                logger?.Debug(() => FormattableString.Invariant($"Port {advertiseInformation.Port} was incomplete. Conducting a {retry} retry."));
                                if (advertiseInformation.Count >= MaxNumberOfRetries)
                                {
                                    return;
                                }

                                await AddPortAsync(advertiseInformation).ConfigureAwait(false);
                            }, cancellationToken, TaskContinuationOptions.RunContinuationsAsynchronously,
                            TaskScheduler.Default);
                    }
                }
            }
        }

        /// <summary>
        /// Takes the semaphore without the token so cancellation cannot skip completion, then
        /// completes the block, disposes open sensors and awaits the drain, which rethrows if the
        /// block faulted.
        /// </summary>
        public async Task StopAdvertisementsAsync()
        {
            logger?.Debug(() => "Stopping port advertisement.");
            if (disposed || disposing)
            {
                logger?.Warn(nameof(PortAdvertisementCallback) +
                             ".StopAdvertisementsAsync was called, but " + nameof(PortAdvertisementCallback) +
                             " has already been disposed!");
                return;
            }

            await detectedPortsSemaphore.WaitAsync().ConfigureAwait(false);
            try
            {
                advertisements.Complete();
            }
            finally
            {
                if (!disposed)
                {
                    detectedPortsSemaphore.Release();
                }
            }

            // Sensors go before queued items finish, so those items find no sensor in the map and
            // skip their timing steps.
            DisposePerformanceSensors();
            await advertisements.Completion.ConfigureAwait(false);
            logger?.Debug(() => "Port advertisement stopped.");
        }
        
        /// <summary>
        /// Sensors are removed from the map first and disposed afterwards, each in its own try, so
        /// one failing Dispose does not stop the rest.
        /// </summary>
        private void DisposePerformanceSensors()
        {
            if (logger?.IsPerformanceSensorEnabled("HalPerformance.Detection") == true)
            {
                var performanceSensors = new System.Collections.Generic.List<IPerformanceSensor>();
                foreach (var port in timings.Keys)
                {
                    if (timings.TryRemove(port, out var sensor))
                    {
                        performanceSensors.Add(sensor);
                    }
                }

                foreach (var performanceSensor in performanceSensors)
                {
                    try
                    {
                        performanceSensor.Dispose();
                    }
                    catch
                    {
                        // ignored
                    }
                }
            }
        }

        /// <summary>
        /// Waits for both the block and the completion source, so it also covers the completion log
        /// line; a fault is logged, and the returned task still completes normally.
        /// </summary>
        private Task CompletingPortAdvertisementAsync()
        {
            var combinedTask = Task.WhenAll(new[]
            {
                advertisementCompletionSource.Task,
                advertisements.Completion
            });
            return combinedTask.ContinueWith(t =>
                {
                    if (t.IsFaulted)
                    {
                        logger?.Warn("Fails to stop port advertisement.", t.Exception?.Flatten());
                    }
                },
                TaskScheduler.Default);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Setting disposing first makes later calls to the public methods return early. A
        /// still-running block is completed and given up to 2 seconds to drain; the wait's result
        /// is not checked, so the semaphore is disposed even if draining is still going on.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposed || this.disposing)
            {
                return;
            }

            if (disposing)
            {
                this.disposing = true;

                if (advertisements?.Completion != null && !advertisements.Completion.IsCompleted)
                {
                    try
                    {
                        advertisements.Complete();
                        CompletingPortAdvertisementAsync().Wait(2000);
                    }
                    catch (AggregateException exception)
                    {
                        logger?.Warn("Completing the port advertisement timeout.", exception.Flatten());
                    }
                }

                detectedPortsSemaphore?.Dispose();

                disposed = true;
            }
        }

        /// <summary>
        /// Mutable so a retry can reuse the same instance; Count is the number of runs for this
        /// port that found no instrument so far.
        /// </summary>
        private class AdvertiseInformation
        {
            public string Port { get; set; }
            public bool IsBonded { get; set; }
            public int Count { get; set; }
        }
    }
}
