/*
 * Adapts the HAL medium detection manager to the Phoenix interface and disposes it when the
 * adapter is disposed. Detection and upgrade attach a callbacks wrapper to HAL events only while
 * their call runs and detach it in a finally block. Availability monitoring keeps its wrapper
 * attached from StartMonitoringAvailableMediums until StopMonitoringAvailableMediums. Each kind of
 * callback has its own wrapper storage, and the monitoring storage is keyed by session alone, so
 * the stop call finds its entry again by session id.
 */
namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade
{
    using System;
    using System.Threading.Tasks;
    using Composition;
    // using HardwareAbstractionFacadeInterface;

    [Export("HalManagerAdapter", typeof(IMediumDetectionManager), IsSingleton = true)]
	internal class MediumDetectionManagerAdapter : IMediumDetectionManager, IDisposable
    {
		/// <summary>
		/// Keyed by session and callbacks instance, so repeated detections with the same callbacks
		/// reuse one wrapper.
		/// </summary>
		private readonly WrappedCallbackStorage<(string sessionId, IMediumDetectionCallbacks callbacks), MediumDetectionCallbacksWrapper> wrappedMediumDetectionCallbacks;

		private readonly WrappedCallbackStorage<string, MediumAvailabilityCallbacksWrapper> wrappedMediumAvailabilityCallbacks;

		private readonly WrappedCallbackStorage<(string sessionId, IMediumUpgradeCallbacks callbacks), MediumUpgradeCallbacksWrapper> wrappedMediumUpgradeCallbacks;

        private readonly Syrora.MpHal.MediumDetectionManager.IMediumDetectionManager mediumDetectionManager;

        [ImportingConstructor]
		public MediumDetectionManagerAdapter(Syrora.MpHal.MediumDetectionManager.IMediumDetectionManager mediumDetectionManager)
        {
			wrappedMediumDetectionCallbacks = new WrappedCallbackStorage<(string sessionId, IMediumDetectionCallbacks callbacks), MediumDetectionCallbacksWrapper>();

			wrappedMediumAvailabilityCallbacks = new WrappedCallbackStorage<string, MediumAvailabilityCallbacksWrapper>();

			wrappedMediumUpgradeCallbacks = new WrappedCallbackStorage<(string sessionId, IMediumUpgradeCallbacks callbacks), MediumUpgradeCallbacksWrapper>();

			this.mediumDetectionManager = mediumDetectionManager;
		}

		public Task AbortDetectionAsync(string sessionId)
		{
			return mediumDetectionManager.AbortDetectionAsync(sessionId);
		}

		/// <summary>
		/// The wrapper is detached whether detection completes or throws. The scan method is
		/// converted with ToHalType, and the medium names pass through unchanged.
		/// </summary>
		public async Task DetectMediumsAsync(string sessionId, IMediumDetectionCallbacks callbacks, BusinessLogic.MediumDetection.DetectionScanMethod detectionScanMethod,
			params string[] mediums)
		{
			var wrappedCallbacks = callbacks != null
				? wrappedMediumDetectionCallbacks.GetOrAddHalWrappedCallback((sessionId, callbacks), callbacks.ApplyHalWrapping())
				: null;

			wrappedCallbacks?.SubscribeToEvents(mediumDetectionManager, sessionId);

			try
            {
                 await mediumDetectionManager.DetectMediumsAsync(sessionId, detectionScanMethod.ToHalType().Value, mediums).ConfigureAwait(false);
            }
            finally
            {
                wrappedCallbacks?.UnsubscribeFromEvents(mediumDetectionManager);
            }
		}

        /// <summary>
        /// Disposal is passed on to the injected HAL manager.
        /// </summary>
        public void Dispose()
        {
	        mediumDetectionManager.Dispose();
        }

        public void StartMonitoringAvailableMediums(string sessionId, IMediumAvailabilityCallbacks callbacks)
        {
	        var wrappedCallbacks = callbacks != null
		        ? wrappedMediumAvailabilityCallbacks.GetOrAddHalWrappedCallback(sessionId, callbacks.ApplyHalWrapping())
		        : null;

	        // Attaching before monitoring starts lets the first availability events reach the
	        // wrapper.
	        wrappedCallbacks?.SubscribeToEvents(mediumDetectionManager, sessionId);

            mediumDetectionManager.StartMonitoringAvailableMediums(sessionId);
        }

        /// <summary>
        /// Monitoring stops before the handlers are detached. The wrapper is fetched by session
        /// with a null factory value, so a session that never started monitoring unsubscribes
        /// nothing. The entry is then removed, so a later start wraps its own callbacks.
        /// </summary>
        public void StopMonitoringAvailableMediums(string sessionId)
        {
            mediumDetectionManager.StopMonitoringAvailableMediums(sessionId);

	        // A null session id skips the lookup, leaving nothing to detach.
	        var wrappedCallbacks = sessionId != null
		        ? wrappedMediumAvailabilityCallbacks.GetOrAddHalWrappedCallback(sessionId, null)
		        : null;

	        wrappedCallbacks?.UnsubscribeFromEvents(mediumDetectionManager);
	        wrappedMediumAvailabilityCallbacks.RemoveWrappedCallback(sessionId);
        }

        /// <summary>
        /// A null programmingMedium reaches HAL as null. The upgrade callbacks wrapper is detached
        /// whether the upgrade completes or throws.
        /// </summary>
        public async Task UpgradeMediumAsync(string sessionId, IMediumUpgradeCallbacks callbacks, BusinessLogic.MediumDetection.ProgrammingMedium programmingMedium)
        {
	        var wrappedCallbacks = callbacks != null
		        ? wrappedMediumUpgradeCallbacks.GetOrAddHalWrappedCallback((sessionId, callbacks), callbacks.ApplyHalWrapping())
		        : null;

	        wrappedCallbacks?.SubscribeToEvents(mediumDetectionManager, sessionId);

	        try
	        {
                await mediumDetectionManager.UpgradeMediumAsync(sessionId, programmingMedium?.ToHalType()).ConfigureAwait(false);
	        }
	        finally
	        {
		        wrappedCallbacks?.UnsubscribeFromEvents(mediumDetectionManager);
	        }
        }
    }
}
