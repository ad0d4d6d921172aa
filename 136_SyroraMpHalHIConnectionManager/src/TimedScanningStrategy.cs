/*
 * Runs one timed port scan for a connection. It creates an advertisement callback, starts the chip
 * service's scan with it, and waits until the scan task ends or the detection timeout passes,
 * whichever comes first. In every case the scan is then stopped on the chip service, and the
 * callback's queue is completed and drained before the callback is disposed. A faulted scan is
 * reported as its own medium or chip service exception, or otherwise as a DetectionException.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Syrora.MpHal.ChipService;
using Syrora.MpHal.LoggingInterface;
using Syrora.MpHal.MediumService;

namespace Syrora.MpHal.HIConnectionManager
{
    internal class TimedScanningStrategy : IScanningStrategy
    {
        private readonly IChipService chipService;
        private readonly IPortAdvertisementCallbackFactory callbackFactory;
        private readonly MediumParameters mediumParameters;
        private readonly IDetectionEventCallbackHandler detectionEventCallbackHandler;
        private readonly InstrumentScanMode scanMode;
        private readonly ILogger? logger;

        /// <summary>
        /// Completed with true at the end of every StartAsync run, whether the scan succeeded,
        /// timed out or threw.
        /// </summary>
        private readonly TaskCompletionSource<bool> scanningSource =
            new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
        
        public TimedScanningStrategy(IChipService chipService, 
            IPortAdvertisementCallbackFactory callbackFactory, 
            MediumParameters mediumParameters, 
            IDetectionEventCallbackHandler detectionEventCallbackHandler, 
            InstrumentScanMode scanMode,
            ILoggerProvider loggerProvider)
        {
            this.chipService = chipService;
            this.callbackFactory = callbackFactory;
            this.mediumParameters = mediumParameters;
            this.detectionEventCallbackHandler = detectionEventCallbackHandler;
            this.scanMode = scanMode;
            logger = loggerProvider?.GetLogger(GetType().ToString());
        }

        public async Task StartAsync(string connectionId, CancellationToken cancellationToken, string?[]? knownBlePorts)
        {
            // In AllKnownDevices mode (and its scan with retries), detection ends once as many ports
            // have been handled as known ports were given. Otherwise there is no limit.
            var stopAfterNumberOfAdvertisements = scanMode is InstrumentScanMode.AllKnownDevices or InstrumentScanMode.ScanWithRetries && knownBlePorts != null ? knownBlePorts.Length : 0;
            // The using disposes the callback only after the finally below has stopped and drained
            // it.
            using (var portAdvisementCallback = callbackFactory.Create(connectionId, mediumParameters, detectionEventCallbackHandler, stopAfterNumberOfAdvertisements, cancellationToken))
            {
                using (logger?.CreatePerformanceSensor("HardwareAbstractionDetection", $"{nameof(TimedScanningStrategy)}.{nameof(StartAsync)} "))
                {
                    try
                    {
                        var mode = ConvertScanMode(scanMode);
                        // Defaults to 20 000 ms when the medium sets no timeout.
                        var detectionDelayTime = (int)(mediumParameters.DetectionTimeout ?? 20_000);
                        var scanTask = chipService
                            .StartPortScanningAsync(connectionId, portAdvisementCallback, mode,
                                ScanningType.Timed, cancellationToken, knownBlePorts);
                        var delayTask = Task.Delay(detectionDelayTime, cancellationToken);
                        // If the delay wins, through the timeout or a cancelled token, no error is
                        // raised and the finally stops the scan that is still running.
                        var completedTask = await Task.WhenAny(scanTask, delayTask).ConfigureAwait(false);
                        if (completedTask == scanTask)
                        {
                            logger?.Debug("Scan task finished first.");
                            // Only a fault counts as failure; a scan that finished normally or was
                            // cancelled falls through to the stop steps.
                            if (scanTask.Status == TaskStatus.Faulted)
                            {
                                var message = $"Failed to start scanning  status: {scanTask.Status}";
                                logger?.Error(message);
                                if (scanTask.Exception?.InnerExceptions?.Count > 0)
                                {
                                    var ex = scanTask.Exception.InnerExceptions[0];
                                    // Only the first inner exception is looked at; medium and chip
                                    // service exceptions are rethrown as they are, and anything
                                    // else becomes a DetectionException with an undefined error
                                    // id.
                                    if (ex is MediumException || ex is ChipServiceException)
                                    {
                                        throw ex;
                                    }
                                }
                                throw new DetectionException(ErrorId.Undefined, false, message);
                            }
                        }
                    }
                    finally
                    {
                        // The nested finally completes and drains the advertisement queue even if
                        // stopping the chip scan throws.
                        try
                        {
                            await chipService.StopPortScanningAsync(connectionId).ConfigureAwait(false);
                        }
                        finally
                        {
                            await portAdvisementCallback.StopAdvertisementsAsync().ConfigureAwait(false);
                            scanningSource.TrySetResult(true);
                        }
                    }
                }
            }
        }

        private static PortScanMode ConvertScanMode(InstrumentScanMode scanMode)
        {
            // A scan with retries uses the same port scan mode as all known devices, and Specific
            // scans all ports; any other value throws.
            return scanMode switch
            {
                InstrumentScanMode.AllKnownDevices or InstrumentScanMode.ScanWithRetries => PortScanMode.AllKnownDevices,
                InstrumentScanMode.DiscoverableOnly => PortScanMode.DiscoverableOnly,
                InstrumentScanMode.Specific => PortScanMode.All,
                _ => throw new ArgumentOutOfRangeException(nameof(scanMode), "Unsupported HI scan mode")
            };
        }
    }
}
