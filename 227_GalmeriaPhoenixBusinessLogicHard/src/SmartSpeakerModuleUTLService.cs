using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.HIConnection;
using Galmeria.Phoenix.BusinessLogic.SessionStorage;
using Galmeria.Phoenix.Composition;
using Syrora.MpConfig;

namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade
{
	/// <summary>Class <c>SmartSpeakerModuleUTLService</c> is responsible for starting and maintaining the services to detect and control the Smart Speaker Module.</summary>
	[Export(typeof(ISmartSpeakerModuleUTLService), IsSingleton = true)]
	public sealed class SmartSpeakerModuleUTLService : ISmartSpeakerModuleUTLService, IHIConnectionCallbacks, ILoggable
	{
		private readonly IPhoenixMfDServiceManager mfDServiceManager;
		private readonly IMfDServiceCallbacks mfDServiceCallbacks;
		private readonly IHIConnectionManager hiConnectionManager;
		private readonly IMediumConnectionStorage mediumConnectionStorage;
		private readonly IQueryVariabilityModel variabilityModel;
		private readonly object requestedSmartSpeakerInfoReanalyzesLock = new object();
		/// <summary>
		/// Pending reanalyze requests, keyed by medium connection id and side; each entry is
		/// consumed once when the instrument becomes idle or reconnects.
		/// </summary>
		private readonly List<(string mediumConnectionSessionId, StrictSide side)> requestedSmartSpeakerInfoReanalyzes = new List<(string, StrictSide)>();

		[ImportingConstructor]
		public SmartSpeakerModuleUTLService(
			IPhoenixMfDServiceManager mfDServiceManager,
			[Instance("SmartSpeakerModuleCallbacks")] IMfDServiceCallbacks serviceCallbacks,
			[Instance("ServiceWrapper")] IHIConnectionManager hiConnectionManager,
			IMediumConnectionStorage mediumConnectionStorage,
			IQueryVariabilityModel variabilityModel,
			[Instance(IsOptional = true)] ILogging logging = null)
		{
			this.mfDServiceManager = mfDServiceManager;
			this.mfDServiceCallbacks = serviceCallbacks;
			this.hiConnectionManager = hiConnectionManager;
			this.mediumConnectionStorage = mediumConnectionStorage;
			this.variabilityModel = variabilityModel;
			this.Logging = logging;
		}

		/// <summary>
		/// Implemented from <see cref="ILogging"/>, extended from <see cref="ILoggable"/>
		/// </summary>
		public ILogging Logging { get; }

		/// <summary>
		/// Subscribe to that the SmartSpeakerInfoChangedEvent can be received for the corresponding side.
		/// This event will signal when info about SSM changes.
		/// Implements <see cref="ISmartSpeakerModuleUTLService"/>
		/// </summary>
		/// <param name="mediumConnectionSession">The session to subscribe to the event on</param>
		/// <param name="side">The side to subscribe to the event on</param>
		public async Task SubscribeToEvent(MediumConnectionSession mediumConnectionSession, StrictSide side)
		{
			// Sides without a supported smart speaker module are skipped silently, so subscribing
			// there is a no-op.
			if (HasSideWithSsm(mediumConnectionSession, side))
			{
				await this.mfDServiceManager.SubscribeAsync(
					MfDServiceFeatureContext.SmartSpeakerModule,
					SmartSpeakerModuleUTLServiceConstants.SmartSpeakerInfoChangedEvent,
					mediumConnectionSession,
					side,
					this.mfDServiceCallbacks)
					.ConfigureAwait(false);
			}
		}

		/// <summary>
		/// Unsubscribe the event for the corresponding side.
		/// Implements <see cref="ISmartSpeakerModuleUTLService"/>
		/// </summary>
		/// <param name="mediumConnectionSession">The session to unsubscribe the event on</param>
		/// <param name="side">The side to unsubscribe the event on</param>
		public async Task UnsubscribeFromEvent(MediumConnectionSession mediumConnectionSession, StrictSide side)
		{
			// Same filter as subscribing, so unsubscribe is only sent for sides that could have
			// been subscribed.
			if (HasSideWithSsm(mediumConnectionSession, side))
			{
				await this.mfDServiceManager.UnsubscribeAsync(
					MfDServiceFeatureContext.SmartSpeakerModule,
					SmartSpeakerModuleUTLServiceConstants.SmartSpeakerInfoChangedEvent,
					mediumConnectionSession,
					side)
					.ConfigureAwait(false);
			}
		}

		/// <summary>
		/// Triggers the underlying service to do a reanalyze of SmartSpeakerModule on IC when IC is connected.
		/// This is fire and forget!
		/// The corresponding event will signal if the SSM info is have changed
		/// </summary>
		/// <param name="mediumConnectionSession"></param>
		/// <param name="sides">Sides to reanalyze</param>
		public void ScheduleSmartSpeakerInfoReanalyze(MediumConnectionSession mediumConnectionSession, StrictSide[] sides)
		{
			// An empty array adds nothing and leaves the connection subscription untouched.
			if (sides.Any())
			{
				this.AddReanalyzeRequests(mediumConnectionSession, sides);
			}
		}

		/// <summary>
		/// Called by the hiConnectionManager when a connection change is detected
		/// </summary>
		/// <seealso cref="IHIConnectionCallbacks"/>
		/// <param name="mediumConnectionSessionId"></param>
		/// <param name="port"></param>
		/// <param name="connectionState"></param>
		public void ConnectionStateChanged(string mediumConnectionSessionId, string port, ConnectionState connectionState)
		{
			// Connected and Hello run a pending request for the side on this port, the same way
			// ApplicationIdle does.
			if (connectionState == ConnectionState.Connected ||
				connectionState == ConnectionState.Hello)
			{
				var mediumConnectionSession = this.mediumConnectionStorage.GetMediumConnectionForRead(mediumConnectionSessionId);
				if (mediumConnectionSession != null)
				{
					// Only the first side on the port is handled; a port is expected to map to one
					// side.
					var sides = mediumConnectionSession.ConnectionState.SidesWhere(x => x?.CommunicationPort == port).ToArray();
					if (sides.Length != 0)
					{
						this.ReanalyzeSmartSpeakerInfo(mediumConnectionSessionId, port);
					}
				}
			}
		}

		/// <summary>
		/// Not implemented since <see cref="IHIConnectionCallbacks"/> is a HAL interface so it must be defined here
		/// </summary>
		public void CommunicationError(string mediumConnectionSessionId, string port, string errorId, string infoMessage, bool recoverable, AdditionalErrorInformation additionalErrorInformation)
		{
		}

		/// <summary>
		/// Called by the hiConnectionManager when connection states change
		/// </summary>
		/// <seealso cref="IHIConnectionCallbacks"/>
		/// <param name="mediumConnectionId"></param>
		/// <param name="port"></param>
		/// <param name="communicationStates"></param>
		public void CommunicationStatesChanged(string mediumConnectionId, string port, CommunicationStates communicationStates)
		{
			// ApplicationIdle is a flag; it is tested with HasFlag so other states set at the same
			// time do not hide it.
			if (communicationStates.HasFlag(CommunicationStates.ApplicationIdle))
			{
				this.ReanalyzeSmartSpeakerInfo(mediumConnectionId, port);
			}
		}

		/// <summary>
		/// Not implemented since <see cref="IHIConnectionCallbacks"/> is a HAL interface so it must be defined here
		/// </summary>
		public void ProgramChanged(string sessionId, string port, string program)
		{
		}

		/// <summary>
		/// Not implemented since <see cref="IHIConnectionCallbacks"/> is a HAL interface so it must be defined here
		/// </summary>
		public void BleConnectionStateChanged(string sessionId, string port, BleConnectionState bleConnectionState)
		{
		}
		/// <summary>
		/// Not implemented since <see cref="IHIConnectionCallbacks"/> is a HAL interface so it must be defined here
		/// </summary>
		public void BleBondingStateChanged(string sessionId, string port, BondingState bondingState)
		{
		}

		#region private helpers
		private void ReanalyzeSmartSpeakerInfo(string mediumConnectionSessionId, string port)
		{
			var mediumConnection = this.mediumConnectionStorage.GetMediumConnectionForRead(mediumConnectionSessionId);
			if (mediumConnection != null)
			{
				// Find if reanalyzed Sides are connected on the port it was connected when triggering the Reanalyze
				var sides = mediumConnection.ConnectionState.SidesWhere(x => x?.CommunicationPort == port).ToArray();
				// Remove the requests and see if sides are found ... then trigger reanalyze if sides were found and removed (means only single invoke at reset)
				if (sides.Any() && this.RemoveReanalyzeRequest(mediumConnectionSessionId, sides[0]))
				{
					// I really have to use Wait; IHIConnectionCallbacks cannot be async, meaning that not awaiting the task will cause a threading fiasco...
					Task.Run(async () =>
					{
						if (await mfDServiceManager.ExecuteMethodAsync(
							MfDServiceFeatureContext.SmartSpeakerModule,
							SmartSpeakerModuleUTLServiceConstants.ReanalyzeSmartSpeakerInfo,
							mediumConnection,
							sides[0],
							this.mfDServiceCallbacks)
							.ConfigureAwait(false) == null)
						{
							// A null result from ExecuteMethodAsync means the service call failed;
							// it is logged, not thrown.
							this.Log().Error("{0} failed on {1}", nameof(SmartSpeakerModuleUTLServiceConstants.ReanalyzeSmartSpeakerInfo), sides[0]);
						}
					})
					.Wait();
				}
			}
		}

		/// <summary>Remove REQUESTED ReanalyzeSmartSpeakerInfo</summary>
		/// <param name="mediumConnectionSessionId"></param>
		/// <param name="side"></param>
		/// <returns>True if a request was removed</returns>
		private bool RemoveReanalyzeRequest(string mediumConnectionSessionId, StrictSide side)
		{
			var removeSubscription = false;
			bool removed = false;
			lock (this.requestedSmartSpeakerInfoReanalyzesLock)
			{
				var tuple = (mediumConnectionSessionId, side);
				removed = this.requestedSmartSpeakerInfoReanalyzes.Remove(tuple);
				if (removed)
				{
					// The subscription is dropped only when no request for this connection
					// remains, whatever its side.
					removeSubscription = !this.requestedSmartSpeakerInfoReanalyzes.Any(x => x.mediumConnectionSessionId == mediumConnectionSessionId);
				}
			}
			if (removeSubscription)
			{
				// Unsubscribe happens outside the lock to avoid calling into the connection
				// manager while holding it.
				this.hiConnectionManager.Unsubscribe(mediumConnectionSessionId, this);
			}
			return removed;
		}

		/// <summary>Add REQUESTs to ReanalyzeSmartSpeakerInfo</summary>
		/// <param name="mediumConnectionSession"></param>
		/// <param name="sides">Sides to add</param>
		private void AddReanalyzeRequests(MediumConnectionSession mediumConnectionSession, StrictSide[] sides)
		{
			bool addedAnyRequest = false;
			// The lock is taken per side; adding the same pair twice keeps two entries, and each
			// Remove takes out only one.
			foreach (var side in sides.Where((s) => HasSideWithSsm(mediumConnectionSession, s)))
			{
				lock (this.requestedSmartSpeakerInfoReanalyzesLock)
				{
					this.requestedSmartSpeakerInfoReanalyzes.Add((mediumConnectionSession.MediumConnectionId, side));
				}
				addedAnyRequest = true;
			}
			if (addedAnyRequest)
			{
				// Subscribes once per call even when several sides were added.
				this.hiConnectionManager.Subscribe(mediumConnectionSession.MediumConnectionId, this);
			}
		}

		private bool HasSideWithSsm(MediumConnectionSession mediumSession, StrictSide side)
		{
			var detectedInstrument = Utils.GetDetectedInstruments(mediumSession).Value(side);
			if (detectedInstrument == null)
			{
				return false;
			}
			// A null, empty or "FVM.SupportedSsmType.None" variant all mean no smart speaker
			// module.
			var supportedSSMVariant = this.variabilityModel.GetVariant(detectedInstrument.HipcConfiguration.ToHearingDeviceConfiguration(), "FVM.SupportedSsmType");
			return !string.IsNullOrEmpty(supportedSSMVariant) && supportedSSMVariant != "FVM.SupportedSsmType.None";
		}
		#endregion
	}
}
