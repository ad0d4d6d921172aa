/*
 * Connects and disconnects the left and right instrument sides of a fitting session, whose data
 * lives in a session store and a medium connection store, both looked up by the exclusivity
 * context's id. Disconnects read the session and open a medium connection transaction. They can
 * optionally flush device data and clear end-user settings, then ask the connect engine to
 * disconnect before committing. Connecting works out an action for each side, writes the starting
 * connection states, then runs the flow executor's StartFlow, ResolveConflicts, FinalizeConnection
 * and EndFlow in that order, with UI callbacks and event subscriptions afterwards. The revert path
 * first rolls back an alignment session and restores a device data backup, then disconnects with a
 * flush.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Galmeria.Phoenix;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.ActionQueue;
using Galmeria.Phoenix.BusinessLogic.DetectConnectEngine;
using Galmeria.Phoenix.BusinessLogic.DetectConnectManager.Helpers.SmartSpeakerModuleReanalyzer;
using Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade;
using Galmeria.Phoenix.BusinessLogic.SessionStorage;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.DetectConnectManager
{
	/// <summary>
	/// Exported as a single shared instance: its fields hold only injected services, and all
	/// per-session data stays in the two storages, keyed by session or medium connection id.
	/// </summary>
	[Export(typeof(IConnectCore), IsSingleton = true)]
	internal class ConnectCore : IConnectCore, ILoggable
	{
		private readonly IConnectFlowExecutor connectFlowExecutor;
		private readonly ISessionStorage sessionStorage;
		private readonly IConnectEngineWrapper connectEngine;
		private readonly IFittingManagerFacade fittingManagerFacade;
		private readonly IBatteryUtlServiceFacade batteryUtlServiceFacade;
		private readonly IMediumConnectionStorage mediumConnectionStorage;
		private readonly IHIConnectionCallbacks halCallbacks;
		private readonly IUICallbacks uiCallbacks;
		private readonly IDetectEngine detectEngine;
		/// <summary>
		/// Resolved only on a successful connection, where the finished connect session is removed.
		/// </summary>
		private readonly Lazy<IConnectSessionSupport> connectSessionSupport;
		private readonly ISmartSpeakerModuleUTLService smartSpeakerModuleUTLService;
		private readonly IPersonalDataCleaner personalDataCleaner;
		private readonly INewDemoUserDetector newDemoUserDetector;
		private readonly IDemoFlexUserCounterUpdater demoFlexUserCounterUpdater;
		private readonly ISmartSpeakerModuleDetection smartSpeakerModuleDetection;
		private readonly IPhoenixMfDServiceManager phoenixMfDServiceManager;

		/// <summary>
		/// Assigned only in the constructor, from the optional logging argument.
		/// </summary>
		public ILogging Logging { get; private set; }

		[ImportingConstructor]
		public ConnectCore(IConnectFlowExecutor connectFlowExecutor, 
			ISessionStorage sessionStorage,
			IMediumConnectionStorage mediumConnectionStorage,
			IFittingManagerFacade fittingManagerFacade,
			IBatteryUtlServiceFacade batteryUtlServiceFacade,
			IConnectEngineWrapper connectEngine,
			IHIConnectionCallbacks halCallbacks,
			IUICallbacks uiCallbacks,
			IDetectEngine detectEngine,
			Lazy<IConnectSessionSupport> connectSessionSupport,
			ISmartSpeakerModuleUTLService smartSpeakerModuleUTLService,
			IPersonalDataCleaner personalDataCleaner,
			INewDemoUserDetector newDemoUserDetector,
			IDemoFlexUserCounterUpdater demoFlexUserCounterUpdater,
			ISmartSpeakerModuleDetection smartSpeakerModuleDetection,
			IPhoenixMfDServiceManager phoenixMfDServiceManager,
			[Instance(IsOptional = true)] ILogging<ConnectCore> logging = null)
		{
			this.connectFlowExecutor = connectFlowExecutor;
			this.sessionStorage = sessionStorage;
			this.connectEngine = connectEngine;
			this.fittingManagerFacade = fittingManagerFacade;
			this.batteryUtlServiceFacade = batteryUtlServiceFacade;
			this.mediumConnectionStorage = mediumConnectionStorage;
			this.halCallbacks = halCallbacks;
			this.uiCallbacks = uiCallbacks;
			this.detectEngine = detectEngine;
			this.connectSessionSupport = connectSessionSupport;
			this.smartSpeakerModuleUTLService = smartSpeakerModuleUTLService;
			this.personalDataCleaner = personalDataCleaner;
			this.newDemoUserDetector = newDemoUserDetector;
			this.demoFlexUserCounterUpdater = demoFlexUserCounterUpdater;
			this.smartSpeakerModuleDetection = smartSpeakerModuleDetection;
			this.phoenixMfDServiceManager = phoenixMfDServiceManager;
			this.Logging = logging;
		}

		/// <summary>
		/// Disconnects every side that currently has a connection state, because no side array is
		/// passed on.
		/// </summary>
		public async Task Disconnect(IQueueExclusivityContext exclusivityContext, bool flushData = false, bool batteryProtectionMode = false, bool clearEndUserSettings = false)
		{
			await this.DisconnectInstruments(exclusivityContext, flushData, batteryProtectionMode, clearEndUserSettings);
		}

		/// <summary>
		/// Disconnects only the given sides, though a flush still covers every connected side.
		/// </summary>
		public async Task Disconnect(IQueueExclusivityContext exclusivityContext, StrictSide[] sides, bool flushData = false, bool batteryProtectionMode = false, bool clearEndUserSettings = false)
		{
			await this.DisconnectInstruments(exclusivityContext, flushData, batteryProtectionMode, clearEndUserSettings, sides);
		}

		/// <summary>
		/// Does nothing but log if the session is missing. With no usable medium connection it only
		/// raises a disconnected status if needed. Otherwise it can flush, can clear end-user
		/// settings, then disconnects and commits the medium connection transaction.
		/// </summary>
		private async Task DisconnectInstruments(IQueueExclusivityContext exclusivityContext, bool flushData = false, bool batteryProtectionMode = false, bool clearEndUserSettings = true, StrictSide[] sides = null)
		{
			var session = sessionStorage.GetSessionForRead(exclusivityContext.Context);
			if (session == null) {
				this.Logging.Log().Error("No session data for the session{0}", exclusivityContext.Context);
				return;
			}

			// The lookup can fail and leave mcTx null, hence the null-conditional Dispose. A
			// transaction that is found but has no connected side is disposed without a commit.
			if (!mediumConnectionStorage.TryFindMediumConnectionForWrite(exclusivityContext.Context, out var mcTx) || mcTx.Session?.ConnectionState.Any() != true)
			{
				mcTx?.Dispose();
				this.Logging.Log().Warn("There is no connection. Disconnect makes no sense");
				connectEngine.RaiseConnectionStatusChangedToDisconnectedIfNeeded(session);
				return;
			}

			using (mcTx)
			{
				// Explicit sides take precedence; a null array means all sides present in the
				// connection state.
				var sidesWithInstruments = sides ?? mcTx.Session.ConnectionState.StrictSides().ToArray();
				connectEngine.RaiseDisconnectingStartedIfNeeded(mcTx.Session);

				if (flushData)
				{
					using (var tx = (IConnectivitySessionDataTransaction)sessionStorage.GetSessionForWrite(exclusivityContext.Context))
					{
						// The check above guarantees a non-empty connection state here, so the
						// flushed sides always come from it and not from the sides argument.
						var instruments = mcTx.Session.ConnectionState.Any()
							? mcTx.Session.ConnectionState.StrictSides().ToArray()
							: tx.Session.InstrumentSelection.StrictSides().ToArray();

						await fittingManagerFacade
							.FlushDeviceDataAsync(tx.Session, mcTx.Session, instruments, requiresSynchronization: true)
							.ConfigureAwait(false);

						// Commits the session write transaction together with the medium session
						// and a per-side flag that is false for both sides.
						await tx.CommitAsync(new CommitSessionDataTransactionSettings(mcTx.Session, new Sideable<bool> { Left = false, Right = false })).ConfigureAwait(false);
					}
				}

				// Runs only when asked, when at least one selected instrument is generation 6.1 or
				// later, and when the session is not saved. It uses the session snapshot read
				// before any flush.
				if (clearEndUserSettings && session.InstrumentSelection?.AsEnumerable().Any(instrumentSelectionData => instrumentSelectionData.IsGenerationOrLater(new Version(6,1))) == true && !session.IsSaved)
				{
					try
					{
						// A cancellation is logged and the disconnect goes on. Any other exception
						// leaves the method, and the using block disposes mcTx without a commit.
						await fittingManagerFacade.ClearEndUserSettingsOnDisconnect(session).ConfigureAwait(false);
					}
					catch (OperationCanceledException e)
					{
						this.Logging.Log().Warn($"Clearing of end user settings during disconnect was not successful: {e.Message}");
					}
				}

				// Disconnect (with battery protection mode if necessary)
				await connectEngine.DisconnectInstruments(mcTx.Session, sidesWithInstruments, batteryProtectionMode).ConfigureAwait(false);
				// Committed only after the engine disconnect returns, so a failed disconnect does
				// not store the medium connection changes.
				mcTx.Commit();
			}
		}

		/// <summary>
		/// The order matters. Program slot A is activated first, then the alignment rollback is
		/// applied, and the session is read again. The device data backup is restored only when a
		/// connection exists, and the full disconnect runs last with a flush.
		/// </summary>
		public async Task DisconnectWithRevert(IQueueExclusivityContext exclusivityContext)
		{
			if (!sessionStorage.DoesSessionExist(exclusivityContext.Context))
			{
				this.Logging.Log().Error("No session data for the session:{0}", exclusivityContext.Context);
				return;
			}
			var session = sessionStorage.GetSessionForRead(exclusivityContext.Context);

			await fittingManagerFacade.ActivateProgramSlotAsync(session, ProgramSlot.A).ConfigureAwait(false);

			// The rollback may replace the stored session with a temporary one, which leaves the
			// earlier reference stale.
			EnsureSessionAlignmentRollbackIsApplied(exclusivityContext.Context);
			// Get new reference after alignment rollback
			session = sessionStorage.GetSessionForRead(exclusivityContext.Context);

			// Without a connection, neither the restore nor the disconnect runs; only the
			// disconnected status is raised if needed.
			if (!mediumConnectionStorage.TryFindMediumConnectionForRead(exclusivityContext.Context, out var mediumConnectionSession) || !mediumConnectionSession.ConnectionState.Any())
			{
				this.Logging.Log().Warn("There is no connection. Disconnect makes no sense. Revert to original settings is not possible. Session:{0}", exclusivityContext.Context);
				connectEngine.RaiseConnectionStatusChangedToDisconnectedIfNeeded(session);
				return;
			}

			await fittingManagerFacade.RestoreDeviceDataBackup(session, mediumConnectionSession).ConfigureAwait(false);
			// Reset and disconnect
			await Disconnect(exclusivityContext, flushData: true).ConfigureAwait(false);
		}

		/// <summary>
		/// Disconnects without flushing, then releases and deletes the medium connection. The UI is
		/// told whether a medium connection was found and released.
		/// </summary>
		public async Task DisconnectMedium(IQueueExclusivityContext exclusivityContext)
		{
			await Disconnect(exclusivityContext).ConfigureAwait(false);
			var success = await DestroyMediumSession(exclusivityContext.Context).ConfigureAwait(false);
			this.uiCallbacks.RaiseMediumDisconnected(exclusivityContext.Context, success);
		}

		/// <summary>
		/// Returns false only when no medium connection exists for the session. A failed delete is
		/// logged but still returns true, because the medium was already released.
		/// </summary>
		private async Task<bool> DestroyMediumSession(string fittingSessionId)
		{
			if (!mediumConnectionStorage.TryFindMediumConnectionForRead(fittingSessionId, out var mediumConnectionSession))
			{
				this.Logging.Log().Warn("No medium connection for the session: {0}", fittingSessionId);
				return false;
			}

			await connectEngine.ReleaseMedium(mediumConnectionSession, this.halCallbacks).ConfigureAwait(false);
			if (!mediumConnectionStorage.TryDeleteMediumConnection(mediumConnectionSession.MediumConnectionId))
			{
				this.Logging.Log().Error("Unable to TryDeleteMediumConnection('" + mediumConnectionSession.MediumConnectionId + "')");
			}

			return true;
		}

		/// <summary>
		/// Builds the per-side actions and delegates. A side gets Connect only when the medium
		/// connection reports an instrument there and the selection maps that side to true. For
		/// example, ports Left=true and Right=false with both sides selected give Left=Connect and
		/// Right=SideNotPresent.
		/// </summary>
		public Task StartConnection(IQueueExclusivityContext exclusivityContext, IConnectFlowDecisionMaker decisionMaker, string mediumConnectionId)
		{
			// The sensor scope ends when the delegated call returns its task, not when that task
			// completes.
			using (Logging.Log().CreatePerformanceSensor("EstablishConnectToDetectedInstrumentsFull", "StartConnectionToAllFromMediumConnection"))
			{
				this.Logging.Log().Info("Try to connect to predetect HIs...");

				var session = sessionStorage.GetSessionForRead(exclusivityContext.Context);

				var isPortPresent = mediumConnectionStorage.GetMediumConnectionForRead(mediumConnectionId).SidesWithInstrument();
				var sidesWithSelection = session.InstrumentSelection.Select(s => true);

				Logging.Log().Debug($"{nameof(StartConnection)}/IsPortPresent: Left:{isPortPresent.Left} and Right:{isPortPresent.Right}");
				Logging.Log().Debug($"{nameof(StartConnection)}/SidesWithSelection: Left:{sidesWithSelection.Left} and Right:{sidesWithSelection.Right}");

				SideAction GetSideAction(StrictSide side, Sideable<bool> detected, Sideable<bool> selectedSides)
				{
					if (!selectedSides.Value(side) || !detected.Value(side))
					{
						return SideAction.SideNotPresent;
					}
					return SideAction.Connect;
				}
				var sideActions = new Sideable<SideAction>
				{
					Left = GetSideAction(StrictSide.Left, isPortPresent, sidesWithSelection),
					Right = GetSideAction(StrictSide.Right, isPortPresent, sidesWithSelection)
				};

				// Returns the inner task without awaiting it, so exceptions from the full overload
				// reach the caller through that task.
				return StartConnection(exclusivityContext, decisionMaker, mediumConnectionId, sideActions);
			}
		}

		/// <summary>
		/// Throws when no write transaction can be opened for the medium connection id. After that
		/// it prepares each side's state, commits, and runs the connect flow only for sides that
		/// are not SideNotPresent.
		/// </summary>
		public async Task StartConnection(IQueueExclusivityContext exclusivityContext, IConnectFlowDecisionMaker decisionMaker, string mediumConnectionId, Sideable<SideAction> sideActions)
		{
			if (!mediumConnectionStorage.TryGetMediumConnectionForWrite(mediumConnectionId, out var mcTx))
			{
				throw new InvalidOperationException(
					"TODO: SWSPTI-533 & SWSPTI-537 - StartConnection: Unable to TryGetMediumConnectionForWrite for sessionId.");
			}
			Logging.Log().Debug($"{nameof(StartConnection)}/SideActions: Left:{sideActions.Left} and Right:{sideActions.Right}");
			// Every side whose action is not SideNotPresent counts as having an instrument, so it
			// is both marked and passed to the flow.
			var sidesWithInstruments = sideActions.SidesWhere(sideAction => sideAction != SideAction.SideNotPresent).ToArray();
			
			var session = sessionStorage.GetSessionForRead(exclusivityContext.Context);
			// Read before the flow runs, so the demo user check compares against the values from
			// before this connection.
			var lastConnectedSerialNumbers = session.ClientData?.TechnicalData?.LastConnectedSerialNumbers;
			var flowAborted = false;

			using (mcTx)
			{
				// Prepare session
				foreach (var side in StrictSides.Both)
				{
					switch (sideActions.Value(side))
					{
						case SideAction.SideNotPresent:
							// A side without an instrument has its connection state cleared to
							// null.
							mcTx.Session.ConnectionState.Assign(side, (null));
							break;

						case SideAction.Connect:
							var state = mcTx.Session.ConnectionState.Value(side);
							ConnectConflictType[] conflicts;
							try
							{
								// Finds the conflicts between the stored session data and the
								// instrument data on this side.
								conflicts = this.detectEngine.CompareDeviceData(session, mcTx.Session, side);
							}
							catch (InvalidOperationException e)
							{
								// This break leaves only the switch, so the loop still prepares
								// the other side before the abort is handled.
								Logging.Error("StartConnection - Invalid operation: " + e.Message);
								flowAborted = true;
								break;
							}
							
							// Both sides to connect start as connecting and inspecting, with no
							// persistence status.
							state.ConnectionStatus = InstrumentConnectionStatus.ConnectingAndInspecting;
							state.PersistenceStatus = InstrumentPersistenceStatus.None;
							if (conflicts.Any())
							{
								state.ConnectConflicts = conflicts;
							}
							else
							{
								// Without conflicts the overwritten flag is reset; with conflicts
								// it keeps its earlier value.
								state.ConnectConflicts = Array.Empty<ConnectConflictType>();

								state.InstrumentSettingsOverwritten = false;
							}
							break;
					}
				}

				if (flowAborted)
				{
					foreach(var side in sidesWithInstruments)
					{
						// Every side being connected is set to Error, including a side whose
						// comparison succeeded.
						mcTx.Session.ConnectionState.Value(side).ConnectionStatus = InstrumentConnectionStatus.Error;
					}
				}

				// The prepared states are committed and sent to the UI before the flow starts.
				mcTx.Commit();
				this.uiCallbacks.RaiseConnectionStatus(mcTx.Session);
			}

			if (flowAborted)
			{
				// An abort in preparation returns without running the flow or raising
				// ConnectCompleted.
				return;
			}
			if (sidesWithInstruments.Any())
			{
				// Start connection flow
				Logging.Log().Debug("Started execution of connect flow.");
				await this.connectFlowExecutor.StartFlow(exclusivityContext, sidesWithInstruments).ConfigureAwait(false);

				// Process conflicts
				var combined = await this.connectFlowExecutor.ResolveConflicts(exclusivityContext, decisionMaker, sidesWithInstruments).ConfigureAwait(false);
				// A null combined result yields a null decision passed to IsAborted.
				flowAborted = Utils.IsAborted(combined?.Decision);
				
				if (!flowAborted)
				{
					// Without connect conflicts there is no decision: the connection is finalized with an empty result.
					var success = await this.connectFlowExecutor.FinalizeConnection(exclusivityContext, decisionMaker, combined ?? new CombinedResult { Results = new List<ConflictExecutionResult>() }, sideActions).ConfigureAwait(false);
					// A false result from finalization counts as an aborted flow.
					flowAborted = !success;
					Logging.Log().Debug( $"Completed execution of connect flow with connection, result = {flowAborted}");
				}

				StrictSide[] abortedSides = [];

				// Sides the smart speaker module detection reports as aborted are sent to the UI
				// and then cleared in the detector.
				abortedSides = await this.smartSpeakerModuleDetection.UpdateAndGetAbortedSides(mcTx).ConfigureAwait(false);

				if (abortedSides.Any())
				{
					this.uiCallbacks.RaiseSmartSpeakerModuleChangedBinaural(mcTx.Session.FittingSessionId, abortedSides);
					smartSpeakerModuleDetection.ClearAbortedSides();
				}

				// For example, sides Left and Right with Right aborted leave Left as the only
				// connected side.
				var connectedSides = sidesWithInstruments.Except(abortedSides).ToArray();

				if (!flowAborted)
				{
					// Demo user handling runs only when the flow was neither aborted nor failed in
					// finalization.
					await ProcessUserChangeForDemoInstruments(exclusivityContext.Context, mcTx.Session, connectedSides, lastConnectedSerialNumbers)
						.ConfigureAwait(false);
				}

				// The flow is ended whether or not it was aborted, unless an earlier step threw.
				await connectFlowExecutor.EndFlow(exclusivityContext).ConfigureAwait(false);
				
				// Looked up again by fitting session id; if none is found, mediumConnection stays
				// null.
				mediumConnectionStorage.TryFindMediumConnectionForRead(exclusivityContext.Context, out var mediumConnection);
				if (flowAborted)
				{
					// On abort with no medium connection, a placeholder session carrying only the
					// fitting session id is reported.
					this.uiCallbacks.RaiseConnectionStatus(mediumConnection ?? new MediumConnectionSession
					{
						FittingSessionId = exclusivityContext.Context
					});
				}
				else
				{
					if (mediumConnection is null)
					{
						// Success without a stored medium connection is treated as an inconsistent
						// state.
						throw new InvalidOperationException("ConnectFlowExecutor.FinalizeConnection returned success, " +
															"but medium connection is missing.");
					}
					this.uiCallbacks.RaiseConnectionStatus(mediumConnection);
					
					// Subscriptions, the reanalyze scheduling and removal of the connect session
					// happen only on success.
					await HandleUtlSubscriptions(mediumConnection, connectedSides);
					smartSpeakerModuleUTLService.ScheduleSmartSpeakerInfoReanalyze(mcTx.Session, connectedSides);
					connectSessionSupport.Value.RemoveConnectSession(exclusivityContext.Context);
				}
				// Raised after every run of the flow, whether it succeeded or was aborted.
				this.uiCallbacks.RaiseConnectCompleted(exclusivityContext.Context);
			}
			else
			{
				Logging.Log().Debug( "StartConnection/No sides where found with instruments");
			}
		}

		/// <summary>
		/// Every connected side's communication port is force-deactivated before any subscription
		/// starts. Then battery and smart speaker event subscriptions run one side at a time, in
		/// the order of connectedSides.
		/// </summary>
		private async Task HandleUtlSubscriptions(MediumConnectionSession mediumConnection, StrictSide[] connectedSides)
		{
				foreach (var spuSide in connectedSides)
				{
						await phoenixMfDServiceManager.ForceDeactivateAsync(mediumConnection.MediumConnectionId,
							mediumConnection.ConnectionState.Value(spuSide).CommunicationPort).ConfigureAwait(false);
				}

				foreach (var side in connectedSides)
				{
					await batteryUtlServiceFacade.SubscribeToBatteryChangedStateEventAsync(mediumConnection, new []{side}).ConfigureAwait(false);
					await smartSpeakerModuleUTLService.SubscribeToEvent(mediumConnection, side).ConfigureAwait(false);
				}
		}

		/// <summary>
		/// Does nothing if no session write transaction can be opened. Otherwise it filters the
		/// sides by the detector's user-change check, clears personal data and updates demo
		/// counters for those sides, then commits. The commit also happens when no side is
		/// selected.
		/// </summary>
		private async Task ProcessUserChangeForDemoInstruments(string sessionId, MediumConnectionSession mediumConnectionSession, StrictSide[] sides, Sideable<string> lastConnectedSerialNumbers)
		{
			using (Logging.Log().CreatePerformanceSensor("ConnectionFlow", "ConnectCore.ProcessUserChangeForDemoInstruments"))
			{
				if (sessionStorage.TryGetSessionForWrite(sessionId, out var tx))
				{
					using (tx)
					{
						var sessionData = tx.Session;
						var instrumentSelection = sessionData.InstrumentSelection;
						// Each side's check combines the last connected serial numbers with that
						// side's demo flag and current serial number.
						var sidesToProcess = sides.Where(s => newDemoUserDetector.HasUserChangedForDemoInstrument(
								new DemoUserChangedInput(
									lastConnectedSerialNumbers,
									instrumentSelection.Value(s).IsDemoFlexInstrument,
									instrumentSelection.Value(s).SerialNumber)))
							.ToArray();
						await personalDataCleaner.ClearPatientPersonalData(sessionData, sidesToProcess);
						await demoFlexUserCounterUpdater.UpdateDemoFlexUserCounters(sessionData, mediumConnectionSession, sidesToProcess).ConfigureAwait(false);
						tx.Commit();
					}
				}
			}
		}

		/// <summary>
		/// Checks the two temporary alignment sessions in order. The first one that exists, and for
		/// which a write transaction on the fitting session opens, is processed and deleted, and
		/// the method then returns, so the second is never checked after a hit. The rollback is
		/// applied only when the serial numbers and the instrument properties match on both sides.
		/// </summary>
		private void EnsureSessionAlignmentRollbackIsApplied(string fittingSessionId)
		{
			// A missing instrument gives an empty string, so two missing instruments on one side
			// compare as equal.
			string GetCompareProperties(HipcConfiguration instrument) {
				if (instrument == null) {
					return string.Empty;
				}
				// Joins the property values with no separator into a single comparison string.
				return instrument.GenericModel()
					   + instrument.ProductModel()
					   + instrument.Brand()
					   + instrument.ReleasePackageVersionFull().ToString()
					   + instrument.BatteryType()
					   + instrument.BatterySize()
					   + instrument.Style()
					   + instrument.AudiologicalStyle()
					   + instrument.StyleCategory()
					   + instrument.HardwarePlatform()
					   + instrument.Chipset()
					   + instrument.PushButton()
					   + instrument.EarSidePhysical()
					   + instrument.WirelessRF()
					   + instrument.Led()
					   + instrument.AccelerationDetection()
					   + instrument.AttachmentMethod()
					   + instrument.DaiFMConnector();
			}

			// Counts as equal unless both serial numbers are non-empty and differ. For example, an
			// empty original and a current "X" count as the same.
			bool IsSerialNumberEqual(InstrumentSelectionData original, InstrumentSelectionData current) {
				bool isSame = true;
				if (!string.IsNullOrEmpty(original?.SerialNumber)) {
					if (!string.IsNullOrEmpty(current?.SerialNumber)) {
						isSame = string.Equals(original.SerialNumber, current.SerialNumber);
					}
				}
				return isSame;
			}

			foreach (var sessionToRollback in new[] { "/ProdRegsAlignment", "/TrimmerGridAlignment" })
			{
				var previousSession = sessionStorage.GetSessionForRead(sessionToRollback);
				if (previousSession != null && sessionStorage.TryGetSessionForWrite(fittingSessionId, out var tx))
				{
					using (tx)
					{
						var previousLeft = previousSession.InstrumentSelection?.Left;
						var previousRight = previousSession.InstrumentSelection?.Right;
						var left = tx.Session.InstrumentSelection?.Left;
						var right = tx.Session.InstrumentSelection?.Right;
						var originalPropertiesLeft = GetCompareProperties(previousLeft?.InstrumentKey);
						var originalPropertiesRight = GetCompareProperties(previousRight?.InstrumentKey);
						var currentPropertiesLeft = GetCompareProperties(left?.InstrumentKey);
						var currentPropertiesRight = GetCompareProperties(right?.InstrumentKey);
						var isSNSame = IsSerialNumberEqual(previousLeft, left) && IsSerialNumberEqual(previousRight, right);
						if (isSNSame && originalPropertiesLeft == currentPropertiesLeft && originalPropertiesRight == currentPropertiesRight)
						{
							// Replaces the whole session with the temporary one, rekeyed to the
							// fitting session id.
							tx.Session = previousSession;
							tx.Session.SessionId = fittingSessionId;
							tx.Commit();
							this.Logging.Log().Debug("Rolled back trimmer grid alignment session.");

						}
					}
					// The temporary session is deleted whether or not the rollback was applied.
					if (!sessionStorage.TryDeleteSession(sessionToRollback))
					{
						this.Logging.Log().Warn("Temporary session '" + sessionToRollback + "' for session alignment could not be deleted.");
					}
					return;
				}
			}
		}
	}
}
