/*
 * Adapts the HAL in-situ audiometry manager to the Phoenix interface. ActivateAsync attaches a
 * callbacks wrapper to HAL events for the session and port, and the wrapper stays attached after
 * activation returns. DeactivateAsync detaches and drops it once deactivation ends. Tone,
 * talk-over and noise-level calls pass their arguments straight to HAL with no conversion.
 */
using System.Threading.Tasks;
// using Galmeria.Phoenix.BusinessLogic.BusinessLogicSharedTypes.HardwareAbstractionTypes;
// using Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacadeInterface;
using Galmeria.Phoenix.Composition;
using System;
using ErrorId = Galmeria.Phoenix.BusinessLogic.ChipService.ErrorId;

namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade
{
	[Export("HalManagerAdapter", typeof(IInSituAudiometryManager), IsSingleton = true)]
	internal class InSituAudiometryManagerAdapter : IInSituAudiometryManager
	{
		/// <summary>
		/// Keyed by session and port only, so the callbacks instance plays no part in the key, and
		/// DeactivateAsync can find the entry without it.
		/// </summary>
		private readonly WrappedCallbackStorage<(string sessionId, string port), InSituAudiometryCallbacksWrapper> wrappedInSituAudiometryCallbacks;

		private readonly Syrora.MpHal.InSituAudiometryManager.IInSituAudiometryManager inSituAudiometryManager;

		[ImportingConstructor]
		public InSituAudiometryManagerAdapter(Syrora.MpHal.InSituAudiometryManager.IInSituAudiometryManager inSituAudiometryManager)
		{
			wrappedInSituAudiometryCallbacks = new WrappedCallbackStorage<(string sessionId, string port), InSituAudiometryCallbacksWrapper>();

			this.inSituAudiometryManager = inSituAudiometryManager;
		}

		public async Task ActivateAsync(string sessionId, string port, IInSituAudiometryCallbacks callbacks)
		{
			// Null callbacks skip wrapping and subscription, and activation still runs.
			var wrappedCallbacks = callbacks != null
				? wrappedInSituAudiometryCallbacks.GetOrAddHalWrappedCallback((sessionId, port), callbacks.ApplyHalWrapping())
				: null;

			// Attaching before activation lets events raised during activation reach the wrapper.
			// A wrapper attached here is detached only by DeactivateAsync, including when
			// activation throws.
			wrappedCallbacks?.SubscribeToEvents(inSituAudiometryManager, sessionId, port);

			await inSituAudiometryManager.ActivateAsync(sessionId, port).ConfigureAwait(false);
		}

		/// <summary>
		/// Events are detached only after deactivation finishes, so events raised during
		/// deactivation still arrive. A null wrapper is passed to fetch an existing one; when none
		/// is stored, nothing is unsubscribed. The entry is then removed, so a later activation
		/// wraps its own callbacks.
		/// </summary>
		public async Task DeactivateAsync(string sessionId, string port)
		{
			await inSituAudiometryManager.DeactivateAsync(sessionId, port).ConfigureAwait(false);

			var wrappedCallbacks = wrappedInSituAudiometryCallbacks.GetOrAddHalWrappedCallback((sessionId, port), null);

			wrappedCallbacks?.UnsubscribeFromEvents(inSituAudiometryManager);
			wrappedInSituAudiometryCallbacks.RemoveWrappedCallback((sessionId, port));
		}

		public Task<double> GetBackgroundNoiseLevelAsync(string sessionId, string port)
		{
			return inSituAudiometryManager.GetBackgroundNoiseLevelAsync(sessionId, port);
		}

		/// <summary>
		/// Signal level and frequency are forwarded unchanged, so their units are whatever the HAL
		/// manager expects.
		/// </summary>
		public Task StartPulsedTonesAsync(string sessionId, string port, double signalLevel, double frequency)
		{
			return inSituAudiometryManager.StartPulsedTonesAsync(sessionId, port, signalLevel, frequency);
		}

		public Task StartPureToneAsync(string sessionId, string port, double signalLevel, double frequency)
		{
			return inSituAudiometryManager.StartPureToneAsync(sessionId, port, signalLevel, frequency);
		}

		public Task StartSinglePulsedToneAsync(string sessionId, string port, double signalLevel, double frequency)
		{
			return inSituAudiometryManager.StartSinglePulsedToneAsync(sessionId, port, signalLevel, frequency);
		}

		public Task StartTalkOverAsync(string sessionId, string port)
		{
			return inSituAudiometryManager.StartTalkOverAsync(sessionId, port);
		}

		public Task StopTalkOverAsync(string sessionId, string port)
		{
			return inSituAudiometryManager.StopTalkOverAsync(sessionId, port);
		}

		public Task StopTonesAsync(string sessionId, string port)
		{
			return inSituAudiometryManager.StopTonesAsync(sessionId, port);
		}
	}
}
