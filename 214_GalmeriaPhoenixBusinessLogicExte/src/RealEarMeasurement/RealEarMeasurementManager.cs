/*
 * Switches a fitting session into and out of a real-ear measurement mode and copies session data
 * between fitting sessions. Activate snapshots the trimmers read from component configuration into
 * temporary session data, applies fixed constant values and default settings, then commits and
 * raises an event. Deactivate restores and deletes that snapshot. If an instrument is connected,
 * it subscribes this object to connection callbacks, and the deactivation event comes later from
 * CommunicationStatesChanged or CommunicationError; otherwise the event fires at once. Every write
 * goes through a session transaction that is committed by CommitSession and disposed by a using
 * block before any event is raised.
 */
namespace Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.RealEarMeasurement
{
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Linq;
	using System.Xml;
	using ApplicationService.LoggingService;
	using BusinessLogic.DetectConnectEngine;
	using BusinessLogic.ExternalMeasurementManager;
	using BusinessLogic.HardwareAbstractionFacade;
	using BusinessLogic.HIConnection;
	using BusinessLogic.SessionStorage;
	// using Phoenix.Core;
	using Galmeria.Phoenix.BusinessLogic.EventBroker;

	/// <summary>
	/// Exported as a singleton, so one instance serves every fitting session. It keeps no
	/// per-session fields; per-session state lives in session storage and in the callback
	/// subscriptions.
	/// </summary>
	[Composition.Export(
		"Implementation",
		typeof(IRealEarMeasurementManager),
		IsSingleton = true)]
	internal class RealEarMeasurementManager :
		IRealEarMeasurementManager,
		IHIConnectionCallbacks,
		ILoggable
	{
		private readonly ISessionStorage sessionStorage;
		private readonly IMediumConnectionStorage mediumConnectionStorage;
		/// <summary>
		/// Lazy, so the connect engine is only resolved when ValidateInstrumentConnection actually
		/// has sides to disconnect.
		/// </summary>
		private readonly Lazy<IConnectEngineWrapper> connectionEngine;
		private readonly IFittingEngineEventBroker eventBroker;
		private readonly ISnapshotHelper snapshotHelper;
		private readonly IRemFeatureHelper remFeatureHelper;
		private readonly Phoenix.Configuration.ComponentConfiguration.IQueryComponentConfiguration componentConfiguration;
		private readonly IHIConnectionManager hiConnectionManager;

		/// <summary>
		/// Set from an optional import, so it may be null.
		/// </summary>
		public ILogging Logging { get; private set; }


		[Composition.ImportingConstructor]
		public RealEarMeasurementManager(
			ISessionStorage sessionStorage,
			IMediumConnectionStorage mediumConnectionStorage,
			Lazy<IConnectEngineWrapper> connectEngine,
			IFittingEngineEventBroker eventBroker,
			ISnapshotHelper snapshotHelper,
			IRemFeatureHelper remFeatureHelper,
			Phoenix.Configuration.ComponentConfiguration.IQueryComponentConfiguration componentConfiguration,
			[Composition.Instance("ServiceWrapper")] IHIConnectionManager hiConnectionManager,
			[Composition.Instance(IsOptional = true)] ILogging<RealEarMeasurementManager> logging = null)
		{
			this.sessionStorage = sessionStorage;
			this.mediumConnectionStorage = mediumConnectionStorage;
			this.connectionEngine = connectEngine;
			this.eventBroker = eventBroker;
			this.snapshotHelper = snapshotHelper;
			this.remFeatureHelper = remFeatureHelper;
			this.componentConfiguration = componentConfiguration;
			this.hiConnectionManager = hiConnectionManager;

			this.Logging = logging;
		}

		/// <summary>
		/// If the session cannot be opened for write, it returns after TryGetSessionForWrite logs
		/// the error. No commit and no event happen in that case.
		/// </summary>
		public void Activate(string fittingSessionId, ProgramSlot programSlot, RealEarMeasurementDefaultSetting defaultRemSetting)
		{
			if (!TryGetSessionForWrite(fittingSessionId, out var transaction))
			{
				return;
			}

			using (transaction)
			{
				// An existing snapshot marks the mode as already active. A second Activate returns
				// before committing, so the snapshot taken on the first call is never overwritten.
				if (this.snapshotHelper.GetSnapshotOfRemTrimmersFromTemporarySessionData(transaction.Session) != null)
				{
					this.Log().Error($"{nameof(this.Activate)}: REM mode already active.");
					return;
				}

				var constantTrimmers = this.GetConstantTrimmers();
				var configurableTrimmers = this.GetConfigurableTrimmers();
				// Both trimmer kinds go into one snapshot, so Deactivate restores configurable and
				// constant trimmers together. Union also drops duplicates by RemTrimmer equality.
				var allTrimmers = constantTrimmers
					.Union<RemTrimmer>(configurableTrimmers)
					.ToArray();
				this.snapshotHelper.SaveSnaphotOfRemTrimmersInTemporarySessionData(transaction.Session, allTrimmers);

				// Only constant trimmers that carry a DefaultValue are forced to a value. Those
				// without one are still saved in the snapshot but left unchanged.
				var fixedValueConstantTrimmers = constantTrimmers
					.Where(trimmer => trimmer.DefaultValue != null)
					.ToArray();
				this.remFeatureHelper.SetConstantFeatures(transaction.Session, fixedValueConstantTrimmers);

				// Runs after the constant features, so it works on the already adjusted session.
				this.SetDefaultRemSettingsCore(transaction.Session, programSlot, defaultRemSetting);

				this.CommitSession(transaction);
			}

			// Raised only after the transaction has been committed and disposed, so listeners that
			// read the session see the new values.
			this.FireRemSettingsRestored(fittingSessionId);
		}

		public void Deactivate(string fittingSessionId)
		{
			if (!TryGetSessionForWrite(fittingSessionId, out var transaction))
			{
				return;
			}

			var instrumentsUpdated = false;
			using (transaction)
			{
				// Loading comes before deleting because the delete removes the data that restores
				// the trimmers. The delete also clears the marker that Activate checks.
				this.snapshotHelper.LoadSnapshotOfRemTrimmersFromTemporarySessionData(transaction.Session);
				this.snapshotHelper.DeleteSnapshotOfRemTrimmersStoredInTemporarySessionData(transaction.Session);

				// With at least one connected side, the event is deferred. The subscription makes
				// this object receive that connection's callbacks, and one of them fires
				// RemDeactivated.
				if (this.mediumConnectionStorage.TryFindMediumConnectionForRead(transaction.Session.SessionId, out var mediumConnectionSession) &&
					this.CanUpdateInstruments(mediumConnectionSession))
				{
					instrumentsUpdated = true;
					this.hiConnectionManager.Subscribe(mediumConnectionSession.MediumConnectionId, this);
				}

				this.CommitSession(transaction);
			}

			// Reached when no medium connection exists or none of its sides is connected, so
			// nothing will call back.
			if (!instrumentsUpdated)
			{
				this.FireRemDeactivated(fittingSessionId, instrumentsUpdated: false);
			}
		}

		public void SetDefaultRemSettings(string fittingSessionId, ProgramSlot programSlot, RealEarMeasurementDefaultSetting defaultRemSetting)
		{
			if (!TryGetSessionForWrite(fittingSessionId, out var transaction))
			{
				return;
			}

			using (transaction)
			{
				this.SetDefaultRemSettingsCore(transaction.Session, programSlot, defaultRemSetting);

				this.CommitSession(transaction);
			}

			this.FireRemSettingsRestored(fittingSessionId);
		}

		/// <summary>
		/// Empty or missing ids and a missing source session are logged and end the call before
		/// anything is written.
		/// </summary>
		public void RestoreSessionData(string sourceSessionId, string destinationSessionId)
		{
			if (string.IsNullOrEmpty(sourceSessionId))
			{
				this.Log().Error("RestoreSessionData: sourceSessionId is null");
				return;
			}

			if (string.IsNullOrEmpty(destinationSessionId))
			{
				this.Log().Error("RestoreSessionData: destinationSessionId is null");
				return;
			}

			var sourceSession = this.sessionStorage.GetSessionForRead(sourceSessionId);

			if (null == sourceSession)
			{
				this.Log().Error("RestoreSessionData: sourceSession " + sourceSessionId + " is null");
				return;
			}

			var destinationSession = this.sessionStorage.GetSessionForRead(destinationSessionId);
			// Runs before the write transaction opens. It may disconnect destination sides whose
			// instrument type differs from the source.
			var validInstrumentConnection = this.ValidateInstrumentConnection(sourceSession, destinationSession);

			var instrumentsUpdated = false;
			using (var transaction = this.sessionStorage.GetSessionForWrite(destinationSessionId))
			{
				// The copy leaves the source session untouched. The destination's own instrument
				// selection survives only if validation passed; otherwise the source's selection
				// is taken over with the rest of the copy.
				var newSession = sourceSession.Copy();

				if (validInstrumentConnection)
				{
					newSession.InstrumentSelection = transaction.Session.InstrumentSelection;
				}

				transaction.Session = newSession;
				// The copy carries the source's id, so it is reset to the destination id before
				// the connection lookup and commit.
				transaction.Session.SessionId = destinationSessionId;

				if (this.mediumConnectionStorage.TryFindMediumConnectionForRead(transaction.Session.SessionId, out var mediumConnectionSession) &&
					this.CanUpdateInstruments(mediumConnectionSession))
				{
					instrumentsUpdated = true;
					this.hiConnectionManager.Subscribe(mediumConnectionSession.MediumConnectionId, this);
				}

				this.CommitSession(transaction);

				_ = transaction.Session;
			}

			// Both events are raised after the write transaction is disposed. The deactivation
			// event follows only when no instrument callback will deliver it.
			this.FireInstrumentSettingsRequerySuggested(destinationSessionId);
			this.FireSessionDataCopied(sourceSessionId, destinationSessionId);

			if (!instrumentsUpdated)
			{
				this.FireRemDeactivated(destinationSessionId, instrumentsUpdated: false);
			}
		}

		/// <summary>
		/// ActiveCanonicalProgram is resolved to the concrete standard slot of the session's active
		/// program before the configurable trimmers are applied to it.
		/// </summary>
		private void SetDefaultRemSettingsCore(BusinessLogic.SessionData sessionData, ProgramSlot programSlot, RealEarMeasurementDefaultSetting defaultRemSetting)
		{
			if (programSlot == ProgramSlot.ActiveCanonicalProgram)
			{
				var activeProgramId = ProgramHelper.GetActiveProgramId(sessionData);
				programSlot = activeProgramId.ToStandardProgramSlot();
			}

			var configurableTrimmers = this.GetConfigurableTrimmers();
			this.remFeatureHelper.SetRemFeaturesForSetting(sessionData, configurableTrimmers, programSlot, defaultRemSetting);
		}

		private static T Deserialize<T>(string serializedObject)
		{
			// Missing or blank configuration gives default(T), which is null for the trimmer
			// arrays; the trimmer getters turn that into an empty array.
			if (string.IsNullOrWhiteSpace(serializedObject))
			{
				return default;
			}

			using (var stringReader = new StringReader(serializedObject))
			{
				var xmlSerializer = new System.Xml.Serialization.XmlSerializer(typeof(T));
				// Malformed XML makes XmlSerializer.Deserialize throw InvalidOperationException.
				// It is not caught here, so it propagates to the public caller.
				return (T)xmlSerializer.Deserialize(stringReader);
			}
		}

		/// <summary>
		/// Reads and deserializes the configuration section on every call; nothing is cached. A
		/// missing section yields an empty array, never null.
		/// </summary>
		private ConfigurableRemTrimmer[] GetConfigurableTrimmers()
		{
			const string ConfigurableTrimmersKey = "ConfigurableTrimmers";

			var configurationDocument = this.componentConfiguration.GetConfigurationDocument(
				nameof(RealEarMeasurementManager),
				ConfigurableTrimmersKey).ToString();
			var configurableTrimmers = Deserialize<ConfigurableRemTrimmer[]>(configurationDocument);
			return configurableTrimmers ?? Array.Empty<ConfigurableRemTrimmer>();
		}

		/// <summary>
		/// Same pattern as GetConfigurableTrimmers, under the constant-trimmer key.
		/// </summary>
		private ConstantRemTrimmer[] GetConstantTrimmers()
		{
			const string ConstanttTrimmersKey = "ConstantTrimmers";

			var configurationDocument = this.componentConfiguration.GetConfigurationDocument(
				nameof(RealEarMeasurementManager),
				ConstanttTrimmersKey).ToString();
			var constantTrimmers = Deserialize<ConstantRemTrimmer[]>(configurationDocument);
			return constantTrimmers ?? Array.Empty<ConstantRemTrimmer>();
		}

		/// <summary>
		/// Wraps the storage call so every public entry point logs a missing session the same way.
		/// On false, callers must not use the transaction.
		/// </summary>
		private bool TryGetSessionForWrite(string fittingSessionId, out ISessionDataTransaction transaction)
		{
			if (!this.sessionStorage.TryGetSessionForWrite(fittingSessionId, out transaction))
			{
				this.Log().Error("REM: Session data for fittingSessionId:<{0}> is null", fittingSessionId);
				return false;
			}

			return true;
		}

		/// <summary>
		/// Every write path commits here, so each change also marks the session as not saved.
		/// </summary>
		private void CommitSession(ISessionDataTransaction transaction)
		{
			transaction.Session.IsSaved = false;
			transaction.Commit();
		}

		/// <summary>
		/// True when any side reports Connected. An empty connection state gives false.
		/// </summary>
		private bool CanUpdateInstruments(MediumConnectionSession mediumConnectionSession) =>
			mediumConnectionSession.ConnectionState.Any(state => state.ConnectionStatus == InstrumentConnectionStatus.Connected);

		/// <summary>
		/// Returns whether the destination may keep its own instrument selection. Destination
		/// without a medium connection, any disconnected side, or an empty port gives false.
		/// Returning on the first failing side skips all disconnects, even those already collected.
		/// When the source has no selection it returns true without checks. Example: left and right
		/// both connected, left same type, right different: only right is disconnected, the medium
		/// transaction commits, and the result is true. Wait blocks the caller until the disconnect
		/// task ends.
		/// </summary>
		private bool ValidateInstrumentConnection(SessionData sourceSession, SessionData destinationSession)
		{
			if (destinationSession == null)
			{
				return false;
			}

			IMediumConnectionSessionTransaction destinationMediumConnectionTransaction = null;
			try
			{
				if (!this.mediumConnectionStorage.TryFindMediumConnectionForWrite(destinationSession.SessionId, out destinationMediumConnectionTransaction))
				{
					return false;
				}

				var sourceInstrumentSelection = sourceSession?.InstrumentSelection;

				if (sourceInstrumentSelection == null)
				{
					return true;
				}

				var destinationInstrumentSelection = destinationSession?.InstrumentSelection;
				var sidesToDisconnect = new List<StrictSide>();

				foreach (var strictSide in destinationMediumConnectionTransaction.Session.ConnectionState.StrictSides())
				{
					var destinationInstrumentConnection = destinationMediumConnectionTransaction.Session.ConnectionState.Value(strictSide);

					if (destinationInstrumentConnection.ConnectionStatus == InstrumentConnectionStatus.Disconnected)
					{
						return false;
					}

					if (string.IsNullOrEmpty(destinationInstrumentConnection.CommunicationPort))
					{
						this.Log().Error("Empty port on {0}, mediumConnectionId:{1}", strictSide, destinationMediumConnectionTransaction.Session.MediumConnectionId);
						return false;
					}

					var newInstrumentType = sourceInstrumentSelection?.Value(strictSide)?.InstrumentKey;
					var destinationInstrumentType = destinationInstrumentSelection?.Value(strictSide)?.InstrumentKey;

					if (!SameInstrumentType(destinationInstrumentType, newInstrumentType))
					{
						sidesToDisconnect.Add(strictSide);
					}
				}

				if (sidesToDisconnect.Any())
				{
					this.connectionEngine.Value.DisconnectInstruments(destinationMediumConnectionTransaction.Session, sidesToDisconnect.ToArray(), false).Wait();

					destinationMediumConnectionTransaction.Commit();
				}
			}
			finally
			{
				// Disposed on every exit path, including the early returns inside the try.
				destinationMediumConnectionTransaction?.Dispose();
			}

			return true;
		}

		/// <summary>
		/// Compares instrument keys with the release package check turned off.
		/// </summary>
		private static bool SameInstrumentType(HipcConfiguration key1, HipcConfiguration key2)
		{
			return HipcConfigurationExtensions.HipcKeyCompatibleEqualsConsideringRemovableSpeaker(
				key1,
				key2,
				ReleasePackageCheckPolicy.DoNotCheckReleasePackage);
		}

		/// <summary>
		/// Each Fire helper does nothing when no event broker was supplied.
		/// </summary>
		private void FireInstrumentSettingsRequerySuggested(string fittingSessionId)
		{
			if (this.eventBroker != null)
			{
				this.eventBroker.InstrumentSettingsRequerySuggested(fittingSessionId);
			}
		}

		private void FireSessionDataCopied(string sourceSessionId, string destinationSessionId)
		{
			if (this.eventBroker != null)
			{
				this.eventBroker.SessionDataCopied(sourceSessionId, destinationSessionId);
			}
		}

		private void FireRemSettingsRestored(string fittingSessionId)
		{
			if (this.eventBroker != null)
			{
				this.eventBroker.RemSettingsRestored(fittingSessionId);
			}
		}

		private void FireRemDeactivated(string fittingSessionId, bool instrumentsUpdated)
		{
			if (this.eventBroker != null)
			{
				this.eventBroker.RemDeactivated(fittingSessionId, instrumentsUpdated);
			}
		}

		/// <summary>
		/// Present because IHIConnectionCallbacks requires it. Only CommunicationError and
		/// CommunicationStatesChanged act on callbacks.
		/// </summary>
		public void ConnectionStateChanged(
			string sessionId,
			string port,
			ConnectionState connectionState)
		{
		}

		/// <summary>
		/// Unsubscribes first, so each subscription from Deactivate or RestoreSessionData ends
		/// after one outcome. A communication error reports deactivation with no instrument update.
		/// </summary>
		public void CommunicationError(
			string mediumSessionId,
			string port,
			string errorId,
			string infoMessage,
			bool recoverable,
			AdditionalErrorInformation additionalErrorInformation)
		{
			this.Log().Debug("CommunicationError: " + errorId);

			this.hiConnectionManager.Unsubscribe(mediumSessionId, this);

			if (!this.mediumConnectionStorage.TryFindSessionIdForMediumConnectionId(mediumSessionId, out var fittingSessionId))
			{
				this.Log().Error("CommunicationError: Couldn't find fitting session ID for medium session " + mediumSessionId);
				return;
			}

			this.FireRemDeactivated(fittingSessionId, instrumentsUpdated: false);
		}

		public void CommunicationStatesChanged(
			string mediumSessionId,
			string port,
			CommunicationStates communicationStates)
		{
			this.Log().Debug($"{nameof(this.CommunicationStatesChanged)}: {communicationStates}");

			// States without the Ready flag leave the subscription in place, so a later callback
			// can still finish deactivation. HasFlag also accepts Ready combined with other flags.
			if (!communicationStates.HasFlag(CommunicationStates.Ready))
			{
				return;
			}

			this.hiConnectionManager.Unsubscribe(mediumSessionId, this);

			if (!this.mediumConnectionStorage.TryFindSessionIdForMediumConnectionId(mediumSessionId, out var fittingSessionId))
			{
				this.Log().Error("CommunicationStatesChanged: Couldn't find fitting session ID for medium session " + mediumSessionId);
				return;
			}

			// Reached once the instrument reports Ready, so deactivation is reported with the
			// instruments updated.
			this.FireRemDeactivated(fittingSessionId, instrumentsUpdated: true);
		}

		/// <summary>
		/// Required by the callback interface; no action is taken on a program change.
		/// </summary>
		public void ProgramChanged(
			string sessionId,
			string port,
			string program)
		{
		}

		/// <summary>
		/// Required by the callback interface; BLE connection changes are ignored.
		/// </summary>
		public void BleConnectionStateChanged(string sessionId, string port, BleConnectionState bleConnectionState)
		{
		}

		/// <summary>
		/// Required by the callback interface; bonding changes are ignored.
		/// </summary>
		public void BleBondingStateChanged(string sessionId, string port, BondingState bondingState)
		{
		}
	}
}
