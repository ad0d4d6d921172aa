/*
 * Adapts the HAL hearing-instrument connection manager to the Phoenix interface, converting
 * arguments with ToHalType and results with ToPhoenixType. Callback objects are wrapped once per
 * stored key and attached to HAL events. Detection and medium assignment attach the wrapper only
 * for the length of the call, while Subscribe keeps it attached until Unsubscribe. Detection and
 * assignment each reuse one CancellationTokenSource per session, which AbortAsync and
 * AbortAssignMediumAsync cancel, so an abort reaches every call of that kind running for the
 * session. An abort for a session that never started the matching operation throws
 * KeyNotFoundException from the dictionary indexer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Galmeria.Phoenix.Composition;
// using Galmeria.Phoenix.BusinessLogic.BusinessLogicSharedTypes.HardwareAbstractionTypes;
// using Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacadeInterface;
using SessionInfo = Galmeria.Phoenix.BusinessLogic.HIConnection.SessionInfo;
using InstrumentScanMode = Galmeria.Phoenix.BusinessLogic.HIConnection.InstrumentScanMode;
using DisconnectOption = Galmeria.Phoenix.BusinessLogic.HIConnection.DisconnectOption;
using ConnectionOption = Galmeria.Phoenix.BusinessLogic.HIConnection.ConnectionOption;
using DetectCommand = Galmeria.Phoenix.BusinessLogic.HIConnection.DetectCommand;
using BondedDeviceInfo = Galmeria.Phoenix.BusinessLogic.HIConnection.BondedDeviceInfo;
using DetectCatalog = Galmeria.Phoenix.BusinessLogic.HIConnection.DetectCatalog;

namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade
{
    /// <summary>
    /// Singleton shared by all sessions. The per-session token-source dictionaries are plain
    /// Dictionary instances, each accessed under a lock on itself.
    /// </summary>
    [Export("HalManagerAdapter", typeof(IHIConnectionManager), IsSingleton = true)]
    internal class HIConnectionManagerAdapter : IHIConnectionManager
    {
		/// <summary>
		/// Keyed by session and callbacks instance, so the same callbacks object subscribed under
		/// two sessions gets two wrappers, each built with its own session id.
		/// </summary>
		private readonly WrappedCallbackStorage<(string sessionId, IHIConnectionCallbacks callbacks), HIConnectionCallbacksWrapper> wrappedHIConnectionCallbacks;

		/// <summary>
		/// Shared by AssignMediumAsync and both DetectAsync overloads, so calls with the same
		/// session and callbacks reuse one wrapper.
		/// </summary>
		private readonly WrappedCallbackStorage<(string sessionId, IDetectionCallbacks callbacks), DetectionCallbacksWrapper> wrappedDetectionCallbacks;

        private readonly Syrora.MpHal.HIConnectionManager.IHIConnectionManager hiConnectionManager;

        /// <summary>
        /// Entries are replaced only once cancelled and are never removed here, so each session
        /// keeps its last source even after CloseSessionAsync.
        /// </summary>
        private readonly Dictionary<string, CancellationTokenSource> assignMediumCancellationTokenSource = new Dictionary<string, CancellationTokenSource>();
        private readonly Dictionary<string, CancellationTokenSource> detectHiCancellationTokenSource = new Dictionary<string, CancellationTokenSource>();

        [ImportingConstructor]
        public HIConnectionManagerAdapter(Syrora.MpHal.HIConnectionManager.IHIConnectionManager hiConnectionManager)
        {
			wrappedHIConnectionCallbacks = new WrappedCallbackStorage<(string sessionId, IHIConnectionCallbacks callbacks), HIConnectionCallbacksWrapper>();

			wrappedDetectionCallbacks = new WrappedCallbackStorage<(string sessionId, IDetectionCallbacks callbacks), DetectionCallbacksWrapper>();

			this.hiConnectionManager = hiConnectionManager;
		}

		/// <summary>
		/// Cancels the token that every running DetectAsync call for this session passed to HAL.
		/// The lock keeps this lookup from racing DetectAsync, which disposes and replaces a
		/// cancelled entry under the same lock.
		/// </summary>
		public Task AbortAsync(string sessionId)
		{
			lock (detectHiCancellationTokenSource)
			{
				detectHiCancellationTokenSource[sessionId].Cancel();
			}

            return Task.CompletedTask;
        }

		/// <summary>
		/// Returns true when the HAL assignment completes and false when it ends in
		/// OperationCanceledException. Any other exception reaches the caller, and the detection
		/// callbacks are detached in every case.
		/// </summary>
		public async Task<bool> AssignMediumAsync(string sessionId, IDetectionCallbacks callbacks, string connectionString)
		{
			var wrappedCallbacks = callbacks != null
				? wrappedDetectionCallbacks.GetOrAddHalWrappedCallback((sessionId, callbacks), callbacks.ApplyHalWrapping())
				: null;

			wrappedCallbacks?.SubscribeToEvents(hiConnectionManager, sessionId);

			CancellationTokenSource cts;
			lock (assignMediumCancellationTokenSource)
			{
				// A source cancelled by an earlier abort is disposed and replaced, or the new call
				// would start already cancelled. An uncancelled source is reused, so one abort
				// stops every assignment in flight for the session.
				if (!assignMediumCancellationTokenSource.TryGetValue(sessionId, out cts) || cts.IsCancellationRequested)
				{
					// TryGetValue leaves cts null when the session has no entry yet.
					cts?.Dispose();

					cts = new CancellationTokenSource();

					assignMediumCancellationTokenSource[sessionId] = cts;
				}
			}

			try
            {
                await hiConnectionManager.AssignMediumAsync(sessionId, connectionString, cts.Token)
		                                 .ConfigureAwait(false);

                return true;
            }
			catch (OperationCanceledException)
			{
				return false; // Consider this a failed connection attempt
			}
			finally
			{
				wrappedCallbacks?.UnsubscribeFromEvents(hiConnectionManager);
			}
		}

        /// <summary>
        /// The cancelled source stays stored until the next AssignMediumAsync for the session finds
        /// it cancelled and replaces it.
        /// </summary>
        public Task AbortAssignMediumAsync(string sessionId)
        {
            lock (assignMediumCancellationTokenSource)
            {
                assignMediumCancellationTokenSource[sessionId].Cancel();
            }

            return Task.CompletedTask;
        }

        public Task CloseAsync(string sessionId, string port)
        {
            return hiConnectionManager.CloseAsync(sessionId, port);
        }

		public Task CloseSessionAsync(string sessionId)
		{
			return hiConnectionManager.CloseSessionAsync(sessionId);
		}

		public Task ConnectAsync(string sessionId, string port, string serialNumber, ConnectionOption connectionOption = default)
        {
            return hiConnectionManager.ConnectAsync(sessionId, port, serialNumber, connectionOption.ToHalType().Value);
        }

		/// <summary>
		/// The compatible catalog is fetched before the builder and passed to the builder's
		/// conversion; a null builder comes back as null.
		/// </summary>
		public async Task<IDetectCommandBuilder> CreateDetectCommandBuilderAsync(string sessionId, string port)
		{
			var detectCatalog = await hiConnectionManager.GetCompatibleDetectCatalogAsync(sessionId, port)
														 .ConfigureAwait(false);

			var detectCommandBuilder = await hiConnectionManager.CreateDetectCommandBuilderAsync(sessionId, port)
																.ConfigureAwait(false);

			return detectCommandBuilder?.ToPhoenixType(detectCatalog);
		}

		public void CreateSession(string sessionId, SessionInfo sessionInfo)
		{
			// A null sessionInfo reaches HAL as null.
			hiConnectionManager.CreateSession(sessionId, sessionInfo?.ToHalType());
		}

		/// <summary>
		/// Nothing is caught here, so whatever the HAL call throws on cancellation reaches the
		/// caller, unlike AssignMediumAsync, which reports cancellation as false.
		/// </summary>
		public async Task DetectAsync(string sessionId, IDetectionCallbacks callbacks, InstrumentScanMode scanMode = default)
		{
			var wrappedCallbacks = callbacks != null
				? wrappedDetectionCallbacks.GetOrAddHalWrappedCallback((sessionId, callbacks), callbacks.ApplyHalWrapping())
				: null;

			wrappedCallbacks?.SubscribeToEvents(hiConnectionManager, sessionId);

			CancellationTokenSource cts;
			// as AbortAsync is called async, and we want only one instance of the CancellationTokenSource per session, we use dictionary to store the instance
			lock (detectHiCancellationTokenSource)
			{
				if (!detectHiCancellationTokenSource.TryGetValue(sessionId, out cts) || cts.IsCancellationRequested)
				{
					cts?.Dispose();

					cts = new CancellationTokenSource();

					detectHiCancellationTokenSource[sessionId] = cts;
				}
			}

			try
			{
               await hiConnectionManager.DetectAsync(sessionId, scanMode.ToHalType().Value, cts.Token).ConfigureAwait(false);
			}
			finally
			{
				wrappedCallbacks?.UnsubscribeFromEvents(hiConnectionManager);
			}
		}

        

		/// <summary>
		/// Same flow as the other overload, plus the known BLE ports. Both overloads share the
		/// per-session token source, so AbortAsync stops either one.
		/// </summary>
		public async Task DetectAsync(string sessionId, IDetectionCallbacks callbacks, string[] knownBlePorts, InstrumentScanMode scanMode = default)
		{
			var wrappedCallbacks = callbacks != null
				? wrappedDetectionCallbacks.GetOrAddHalWrappedCallback((sessionId, callbacks), callbacks.ApplyHalWrapping())
				: null;

			wrappedCallbacks?.SubscribeToEvents(hiConnectionManager, sessionId);

			CancellationTokenSource cts;
			// as AbortAsync is called async, and we want only one instance of the CancellationTokenSource per session, we use dictionary to store the instance
			lock (detectHiCancellationTokenSource)
			{
				if (!detectHiCancellationTokenSource.TryGetValue(sessionId, out cts) || cts.IsCancellationRequested)
				{
					cts?.Dispose();

					cts = new CancellationTokenSource();

					detectHiCancellationTokenSource[sessionId] = cts;
				}
			}

			try
			{
				await hiConnectionManager.DetectAsync(sessionId, knownBlePorts, scanMode.ToHalType().Value, cts.Token).ConfigureAwait(false);
			}
			finally
			{
				wrappedCallbacks?.UnsubscribeFromEvents(hiConnectionManager);
			}
		}

		public Task DisconnectAsync(string sessionId, string port, DisconnectOption disconnectOption = default)
		{
			return hiConnectionManager.DisconnectAsync(sessionId, port, disconnectOption.ToHalType().Value);
		}

		public async Task<Phoenix.BusinessLogic.HIConnection.HeartbeatResult> HeartbeatAsync(string sessionId, string port)
		{
			return (await hiConnectionManager.HeartbeatAsync(sessionId, port)
											 .ConfigureAwait(false)).ToPhoenixType();
		}

		public async Task<DetectCommand> ExecuteDetectCommandAsync(string sessionId, string port, DetectCommand detectCommand)
		{
			// A null command reaches HAL as null, and a null result is returned as null.
			return (await hiConnectionManager.ExecuteDetectCommandAsync(sessionId, port, detectCommand?.ToHalType()).ConfigureAwait(false))?.ToPhoenixType();
		}

		public async Task<BondedDeviceInfo[]> GetBondedStreamingDevicesAsync(string sessionId, string port)
		{
			// Each device is converted in order, so null entries stay null at the same positions.
			return (await hiConnectionManager.GetBondedStreamingDevicesAsync(sessionId, port).ConfigureAwait(false))
				.Select(x => x?.ToPhoenixType()).ToArray();
		}

		public async Task<DetectCatalog> GetCompatibleDetectCatalogAsync(string sessionId, string port)
		{
			return (await hiConnectionManager.GetCompatibleDetectCatalogAsync(sessionId, port)
											 .ConfigureAwait(false))?.ToPhoenixType();
		}

		public Task<int> GetRssiAsync(string sessionId, string port)
		{
			return hiConnectionManager.GetRssiAsync(sessionId, port);
		}

		public Task PerformBondingAsync(string sessionId, string port)
		{
			return hiConnectionManager.PerformBondingAsync(sessionId, port);
		}

		public Task PlaySideRecognitionBeepsAsync(string sessionId, string port, int volume)
		{
			return hiConnectionManager.PlaySideRecognitionBeepsAsync(sessionId, port, volume);
		}

		public Task RemoveBondedStreamingDeviceAsync(string sessionId, string port, int deviceHandle)
		{
			return hiConnectionManager.RemoveBondedStreamingDeviceAsync(sessionId, port, deviceHandle);
		}

		/// <summary>
		/// The wrapper is built with the session id and stays attached to HAL events until
		/// Unsubscribe is called with the same session and callbacks.
		/// </summary>
		public void Subscribe(string sessionId, IHIConnectionCallbacks callbacks)
		{
			var wrappedCallbacks = callbacks != null
				? wrappedHIConnectionCallbacks.GetOrAddHalWrappedCallback((sessionId, callbacks), callbacks.ApplyHalWrapping(sessionId))
				: null;

			wrappedCallbacks?.SubscribeToEvents(hiConnectionManager);
		}

		public void Unsubscribe(string sessionId, IHIConnectionCallbacks callbacks)
		{
			// The wrapper argument is built before the lookup on every call, even when a stored
			// wrapper is returned. The result is detached and the entry is then dropped, so a
			// later Subscribe wraps the callbacks afresh.
			var wrappedCallbacks = callbacks != null
			    ? wrappedHIConnectionCallbacks.GetOrAddHalWrappedCallback((sessionId, callbacks), callbacks.ApplyHalWrapping(sessionId))
			    : null;

			wrappedCallbacks?.UnsubscribeFromEvents(hiConnectionManager);

			wrappedHIConnectionCallbacks.RemoveWrappedCallback((sessionId, callbacks));
		}
	}
}
