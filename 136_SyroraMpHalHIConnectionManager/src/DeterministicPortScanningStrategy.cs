/*
 * Runs one single-shot port scan through the chip service and then stops the advertisements.
 * StartAsync creates a port advertisement callback from the factory, converts the instrument scan
 * mode to a chip-service port scan mode, and awaits the scan. It then awaits
 * StopAdvertisementsAsync before the callback is disposed. Whatever happens, the finally block
 * completes a TaskCompletionSource.
 */
using System.Threading;
using System.Threading.Tasks;
using Syrora.MpHal.ChipService;

namespace Syrora.MpHal.HIConnectionManager
{
    internal class DeterministicPortScanningStrategy : IScanningStrategy
    {
        private readonly IChipService chipService;
        private readonly IPortAdvertisementCallbackFactory callbackFactory;
        private readonly MediumParameters mediumParameters;
        private readonly IDetectionEventCallbackHandler detectionEventCallbackHandler;
        private readonly InstrumentScanMode scanMode;
        /// <summary>
        /// RunContinuationsAsynchronously keeps code awaiting this source from running inline on
        /// the thread that calls TrySetResult.
        /// </summary>
        private readonly TaskCompletionSource<bool> scanningSource = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);

        public DeterministicPortScanningStrategy(
            IChipService chipService,
            IPortAdvertisementCallbackFactory callbackFactory,
            MediumParameters mediumParameters,
            IDetectionEventCallbackHandler detectionEventCallbackHandler,
            InstrumentScanMode scanMode)
        {
            this.chipService = chipService;
            this.callbackFactory = callbackFactory;
            this.mediumParameters = mediumParameters;
            this.detectionEventCallbackHandler = detectionEventCallbackHandler;
            this.scanMode = scanMode;
        }

        /// <summary>
        /// The cancellation token goes to both the callback factory and the scan. If the scan
        /// throws, StopAdvertisementsAsync is skipped, but the using block still disposes the
        /// callback.
        /// </summary>
        public async Task StartAsync(string connectionId, CancellationToken cancellationToken, string[] knownBlePorts)
        {
            // The finally block uses TrySetResult rather than SetResult, so calling StartAsync a
            // second time on the same instance finishes without throwing.
            try
            {
                // Create port advertisement callback
                using (var portEnumerationCallback =
                    callbackFactory.Create(connectionId, mediumParameters, detectionEventCallbackHandler, cancellationToken))
                {
                    // An unsupported scan mode throws ArgumentOutOfRangeException here, after the
                    // callback was created, so the callback is still disposed and the source still
                    // completed.
                    var portScanMode = ConvertScanMode(scanMode);
                    await chipService.StartPortScanningAsync(connectionId, portEnumerationCallback, portScanMode, ScanningType.SingleShot, cancellationToken).ConfigureAwait(false);
                    await portEnumerationCallback.StopAdvertisementsAsync().ConfigureAwait(false);
                }
            }
            finally
            {
                // Mark the TaskCompletionSource as completed to indicate that the StartAsync function has been
                // completed, i.e. the search duration must have elapsed or the scanning has been stopped.
                scanningSource.TrySetResult(true);
            }
        }

        /// <summary>
        /// Static and pure: maps each supported mode to a port scan mode, for example
        /// ScanWithRetries gives PortScanMode.Free. No retrying happens in this class, since the
        /// scan is always SingleShot.
        /// </summary>
        private static PortScanMode ConvertScanMode(InstrumentScanMode scanMode)
        {
            switch (scanMode)
            {
                // HearingInstrument, Default and the scan with retries all scan free ports; only
                // Broadcaster selects broadcaster scanning.
                case InstrumentScanMode.HearingInstrument:
                case InstrumentScanMode.Default:
                case InstrumentScanMode.ScanWithRetries:
                    return PortScanMode.Free;
                case InstrumentScanMode.Broadcaster:
                    return PortScanMode.Broadcaster;
                default:
                    throw new System.ArgumentOutOfRangeException(nameof(scanMode), "Unsupported HI scan mode");
            }
        }
    }
}
