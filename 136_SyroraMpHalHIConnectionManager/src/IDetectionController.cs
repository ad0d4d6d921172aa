namespace Syrora.MpHal.HIConnectionManager
{
    using System.Threading;
    using System.Threading.Tasks;

    /// <summary>
    /// A controller responsible for detection.
    /// </summary>
    public interface IDetectionController
    {
        /// <summary>
        /// Start detection.
        /// </summary>
        /// <param name="detectionEventCallbackHandler">The callback to report detected instruments.</param>
        /// <param name="scanMode">instrument of the device that should be scanned.</param>
        /// <param name="cancellationToken">Token to cancel the detection.</param>
        /// <param name="knownBlePorts">An array containing known BLE ports</param>
        /// <returns>Task containing the response of the detection.</returns>
        Task DetectAsync(IDetectionEventCallbackHandler detectionEventCallbackHandler, InstrumentScanMode scanMode, CancellationToken cancellationToken, string[] knownBlePorts = null);
    }
}
