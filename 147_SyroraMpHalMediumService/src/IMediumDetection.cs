using System;
using System.Threading;
using System.Threading.Tasks;

namespace Syrora.MpHal.MediumService
{
    /// <summary>
    ///     Contract specifying the medium service operations supporting medium detection.
    /// </summary>
    public interface IMediumDetection : IDisposable
    {
        /// <summary>
        ///     Starts an asynchronous operation to detect connected mediums.
        /// </summary>
        /// <param name="mediumServiceDetectionEventCallbackHandler">Object to which callbacks about detection events are sent.</param>
        /// <param name="mediums">
        ///     An array containing the medium names to detect, ordered by priority given
        /// </param>
        /// <param name="cancellationTokenSource">The cancellation token source.</param>
        /// <param name="scanMethod"></param>
        Task DetectMediumsAsync(
            IMediumDetectionCallbackHandler mediumServiceDetectionEventCallbackHandler,
            ScanMethod scanMethod,CancellationTokenSource cancellationTokenSource,
            params string[] mediums);


        /// <summary>
        ///     Starts monitoring of available mediums.
        /// </summary>
        /// <param name="mediumAvailabilityCallbackHandler">Callback handler for reporting medium availability changes</param>
        void StartMonitoringAvailableMediums(IMediumAvailabilityCallbackHandler mediumAvailabilityCallbackHandler);

        /// <summary>
        ///     Stops monitoring of available mediums.
        /// </summary>
        /// <param name="mediumAvailabilityCallbackHandler">Callback handler for reporting medium availability changes</param>
        void StopMonitoringAvailableMediums(IMediumAvailabilityCallbackHandler mediumAvailabilityCallbackHandler);

        /// <summary>
        ///     Invoked when upgrade of an identified medium is requested if appropriate.
        /// </summary>
        /// <param name="mediumUpgradeCallbackHandler">The medium upgrade callback handler.</param>
        /// <param name="mediumConnectionString">The selected medium connection string.</param>
        Task UpgradeMediumAsync(
            IMediumUpgradeCallbackHandler mediumUpgradeCallbackHandler,
            string mediumConnectionString);
    }
}
