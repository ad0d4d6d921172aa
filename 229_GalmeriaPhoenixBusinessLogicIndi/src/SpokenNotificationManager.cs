/*
 * Reads and changes the per-side spoken-notification settings of instruments connected in a
 * fitting session, and runs timed spoken demos. Each side's settings are cached in the session's
 * temporary data under one key, and the getters for selected values read only that cache. Setters
 * open a write transaction and send the change to the device through the UTL service, for the
 * requested side and, when allowed, the opposite side. They then update the cache, raise a changed
 * or failed event per side, and commit if at least one side succeeded.
 * SetupSpokenNotificationsData fills the cache from the device, and the setters work on that
 * cached entry, so they rely on it having run first.
 */
namespace Galmeria.Phoenix.BusinessLogic.IndicatorDemonstrationManager
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Threading;
	using System.Threading.Tasks;
	using Galmeria.Phoenix.ApplicationService.LoggingService;
	using Galmeria.Phoenix.BusinessLogic.EventBroker;
	using Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade;
	using Galmeria.Phoenix.BusinessLogic.SessionStorage;
	using Galmeria.Phoenix.Composition;
	using IFittingEngineEventBroker = Galmeria.Phoenix.BusinessLogic.EventBroker.IFittingEngineEventBroker;

	/// <summary>
	///     Implementation for wrapping SpokenNotificationManager.
	/// </summary>
	[Export("ImplementationForWrapping", new[] { typeof(ISpokenNotificationManagerBase<string, Task>) }, IsSingleton = true)]
	public class SpokenNotificationManager : ISpokenNotificationManagerBase<string, Task>, ILoggable
	{
		// Key for the side's SpokenNotificationSettingsData entry in the session's temporary data.
		// GetTemporaryData, SetTemporaryData and RemoveTemporaryData all use it, so it must stay
		// the same for all three.
		private const string TemporaryDataKey = "SpokenNotificationSettingsTemporaryDataKey";

		// Resolved on first Value access. It supplies the language and offset-level lists, the
		// code/name mappers in both directions and the per-notification demo durations.
		private readonly Lazy<SpokenNotificationConfiguration> spokenNotificationConfiguration;
		private readonly ISessionStorage sessionStorage;
		private readonly IMediumConnectionStorage mediumConnectionStorage;
		private readonly ISpokenNotificationUtlService spokenNotificationUtlService;
		private readonly IFittingEngineEventBroker fittingEngineEventBroker;

		[ImportingConstructor]
		public SpokenNotificationManager(
			Lazy<SpokenNotificationConfiguration> spokenNotificationConfiguration,
			ISessionStorage sessionStorage,
			IMediumConnectionStorage mediumConnectionStorage,
			ISpokenNotificationUtlService spokenNotificationUtlService,
			IFittingEngineEventBroker fittingEngineEventBroker,
			[Instance(IsOptional = true)] ILogging<SpokenNotificationManager> logger = null)
		{
			this.sessionStorage = sessionStorage;
			this.mediumConnectionStorage = mediumConnectionStorage;
			this.spokenNotificationUtlService = spokenNotificationUtlService;
			this.spokenNotificationConfiguration = spokenNotificationConfiguration;
			this.fittingEngineEventBroker = fittingEngineEventBroker;
			this.Logging = logger;
		}

		/// <inheritdoc />
		public ILogging Logging { get; private set; }

		/// <inheritdoc />
		public IEnumerable<string> GetSupportedLanguages()
		{
			return this.spokenNotificationConfiguration.Value.SpokenNotificationLanguages.Value;
		}

		/// <inheritdoc />
		public string GetSelectedLanguage(string sessionId, StrictSide side)
		{
			// Null when the side's instrument is below generation 6.0 or not selected, the side is
			// not connected, or nothing has been cached yet.
			var spokenNotificationSettings = this.GetSpokenNotificationSettings(sessionId, side);
			if (spokenNotificationSettings == null)
			{
				return null;
			}

			var languageName = spokenNotificationSettings.NotificationLanguage;

			if (string.IsNullOrEmpty(languageName))
			{
				return null;
			}

			// The cache holds the language name as stored by SetLanguageAsync or read from the
			// device, so it is mapped back to the code that callers pass to SetLanguage.
			var languageCode = this.spokenNotificationConfiguration.Value.LanguageToCodeMapper[languageName];
			return languageCode;
		}

		/// <inheritdoc />
		public async Task SetLanguage(string sessionId, StrictSide side, string selectedLanguageCode)
		{
			// Nothing is written unless a code is given, an instrument is selected on the side and
			// that side is connected.
			using (var sessionDataTransaction = this.sessionStorage.GetSessionForWrite(sessionId))
			{
				var sessionData = sessionDataTransaction.Session;
				if (selectedLanguageCode != null && this.IsSelectionValid(sessionData, side) &&
				    this.TryGetMediumConnectionSessionForReadIfSideConnected(sessionData, side, out var mediumConnectionSession))
				{
					// Callers pass a code, but the device and the cache get the language name,
					// while the changed event carries the code.
					var selectedLanguage = this.spokenNotificationConfiguration.Value.CodeToLanguageMapper[selectedLanguageCode];

					var setLanguageTasks = new List<Task<bool>>
					{
						this.SetLanguageAsync(sessionData, side, selectedLanguage, selectedLanguageCode, mediumConnectionSession),
					};

					// Unlike offset level and notification type, there is no coupling flag here:
					// the language is also written to the opposite side whenever it has a selected
					// and connected instrument.
					var oppositeSide = side.Flip();
					if (this.IsSelectionValid(sessionData, oppositeSide) && this.HasConnection(mediumConnectionSession, oppositeSide))
					{
						setLanguageTasks.Add(this.SetLanguageAsync(sessionData, oppositeSide, selectedLanguage, selectedLanguageCode, mediumConnectionSession));
					}

					// Both sides run concurrently. For example, left true and right false still
					// commits left's new language while right has raised a failure event; the
					// transaction is rolled back only when every side failed.
					var results = await Task.WhenAll(setLanguageTasks).ConfigureAwait(false);
					if (results.Any(y => y))
					{
						sessionDataTransaction.Commit();
						return;
					}

					sessionDataTransaction.Rollback();
				}
			}
		}

		private async Task<bool> SetLanguageAsync(SessionData sessionData, StrictSide side, string selectedLanguage, string selectedLanguageCode, MediumConnectionSession mediumConnectionSession)
		{
			var spokenSettings = GetTemporaryData(sessionData, side);
			spokenSettings.NotificationLanguage = selectedLanguage;

			// Only the language is sent here, whereas the other setters send the whole settings
			// object; the cache entry is stored again and the changed event raised only on
			// success.
			var isSuccessful = await this.spokenNotificationUtlService.SetLanguageAsync(mediumConnectionSession, side, selectedLanguage)
				.ConfigureAwait(false);
			if (isSuccessful)
			{
				this.SetTemporaryData(sessionData, spokenSettings, side);
				this.OnSpokenNotificationSettingsChanged(sessionData.SessionId, side, "SpokenNotification.Language", selectedLanguageCode);
			}
			else
			{
				this.OnSpokenNotificationOperationFailed(sessionData.SessionId, side);
			}

			return isSuccessful;
		}

		/// <inheritdoc />
		public IEnumerable<string> GetSupportedOffsetLevels(StrictSide side)
		{
			return this.spokenNotificationConfiguration.Value.SpokenNotificationOffsetLevels.Value;
		}

		/// <inheritdoc />
		public string GetSelectedOffsetLevel(string sessionId, StrictSide side)
		{
			// Returns null in the same cases as GetSelectedLanguage, through null propagation.
			return this.GetSpokenNotificationSettings(sessionId, side)?.OffsetLevel;
		}

		/// <inheritdoc />
		public async Task SetOffsetLevel(string sessionId, StrictSide side, string offsetLevel, bool isSideCouplingOn)
		{
			using (var sessionDataTransaction = this.sessionStorage.GetSessionForWrite(sessionId))
			{
				var sessionData = sessionDataTransaction.Session;
				// Null, empty or whitespace levels are ignored; the value is not checked against
				// GetSupportedOffsetLevels.
				if (!string.IsNullOrWhiteSpace(offsetLevel) && this.IsSelectionValid(sessionData, side) &&
				    this.TryGetMediumConnectionSessionForReadIfSideConnected(sessionData, side, out var mediumConnectionSession))
				{
					var setOffsetLevelTasks = new List<Task<bool>>
					{
						this.SetOffsetLevelAsync(sessionData, mediumConnectionSession, side, offsetLevel),
					};

					var oppositeSide = side.Flip();
					// The opposite side changes only when coupling is on and it is selected and
					// connected; commit and rollback follow the any-success rule of SetLanguage.
					if (isSideCouplingOn && this.IsSelectionValid(sessionData, oppositeSide) && this.HasConnection(mediumConnectionSession, oppositeSide))
					{
						setOffsetLevelTasks.Add(this.SetOffsetLevelAsync(sessionData, mediumConnectionSession, oppositeSide, offsetLevel));
					}

					var results = await Task.WhenAll(setOffsetLevelTasks).ConfigureAwait(false);
					if (results.Any(y => y))
					{
						sessionDataTransaction.Commit();
						return;
					}

					sessionDataTransaction.Rollback();
				}
			}
		}

		private async Task<bool> SetOffsetLevelAsync(SessionData sessionData, MediumConnectionSession mediumConnectionSession, StrictSide side, string offsetLevel)
		{
			var spokenSettings = GetTemporaryData(sessionData, side);
			spokenSettings.OffsetLevel = offsetLevel;

			// The whole cached settings object carrying the new level is sent, so its other cached
			// fields go to the device with it.
			var isSuccessful = await this.spokenNotificationUtlService.SetConfigurationAsync(mediumConnectionSession, side, spokenSettings)
				.ConfigureAwait(false);
			if (isSuccessful)
			{
				this.SetTemporaryData(sessionData, spokenSettings, side);
				this.OnSpokenNotificationSettingsChanged(sessionData.SessionId, side, "SpokenNotification.SpokenNotificationLevel", offsetLevel);
			}
			else
			{
				this.OnSpokenNotificationOperationFailed(sessionData.SessionId, side);
			}

			return isSuccessful;
		}

		/// <inheritdoc />
		public bool IsSpokenNotificationUtlAvailable(string sessionId, StrictSide side)
		{
			var sessionData = this.sessionStorage.GetSessionForRead(sessionId);
			if (!this.IsSelectionValid(sessionData, side))
			{
				return false;
			}

			// An instrument that reports no generation is treated as generation 1.0; the UTL
			// service decides availability from generation and side.
			var generation = sessionData.InstrumentSelection.Value(side).GetGeneration() ?? new Version(1, 0);
			return this.spokenNotificationUtlService.IsSpokenNotificationAvailable(generation, side);
		}

		/// <inheritdoc />
		public bool IsSpokenNotificationUtlAvailable(string sessionId, StrictSide side, string notificationName)
		{
			// Also requires a configured demo duration for the name, the same lookup
			// StartSpokenDemo needs before it runs a demo.
			return this.IsSpokenNotificationUtlAvailable(sessionId, side) &&
			       this.spokenNotificationConfiguration.Value.NotificationDuration.ContainsKey(notificationName);
		}

		/// <inheritdoc />
		public bool IsSpokenNotificationAvailable(string sessionId, StrictSide side)
		{
			var sessionData = this.sessionStorage.GetSessionForRead(sessionId);

			// A fixed generation 6.0 threshold, separate from the UTL check above; it gates every
			// getter that goes through GetSpokenNotificationSettings.
			if (this.IsSelectionValid(sessionData, side) &&
			    sessionData.InstrumentSelection.Value(side).IsGenerationOrLater(new Version("6.0")))
			{
				return true;
			}

			return false;
		}

		/// <inheritdoc />
		public async Task SetupSpokenNotificationsData(string sessionId, StrictSide side)
		{
			// Setup does nothing unless the UTL service reports spoken notifications for the
			// instrument's generation and side.
			if (!this.IsSpokenNotificationUtlAvailable(sessionId, side))
			{
				return;
			}

			using (var sessionDataTransaction = this.sessionStorage.GetSessionForWrite(sessionId))
			{
				if (this.IsSelectionValid(sessionDataTransaction.Session, side) &&
				    this.TryGetMediumConnectionSessionForReadIfSideConnected(sessionDataTransaction.Session, side, out var mediumConnectionSession))
				{
					// An existing entry is kept, so the device is queried once per side until the
					// entry is removed.
					if (GetTemporaryData(sessionDataTransaction.Session, side) != null)
					{
						// Data was already set. Then there is nothing that needs to be done.
						return;
					}

					var spokenSettings = await this.QueryUtlDataAsync(mediumConnectionSession, side);

					// A full result is cached, committed and announced as a data update. If either
					// device query returned null, the entry is removed, the transaction rolled
					// back and a failure event raised.
					if (spokenSettings != null)
					{
						this.SetTemporaryData(sessionDataTransaction.Session, spokenSettings, side);
						sessionDataTransaction.Commit();
						this.OnSpokenNotificationCacheUpdated(sessionId, side);
					}
					else
					{
						this.RemoveTemporaryData(sessionDataTransaction.Session, side);
						sessionDataTransaction.Rollback();
						this.OnSpokenNotificationOperationFailed(sessionId, side);
					}
				}
				else
				{
					// When the side has no selected instrument or is not connected, any stale
					// entry is removed and committed, and the data-updated event tells listeners
					// the cache changed.
					this.RemoveTemporaryData(sessionDataTransaction.Session, side);
					sessionDataTransaction.Commit();
					this.OnSpokenNotificationCacheUpdated(sessionId, side);
				}
			}
		}

		/// <inheritdoc />
		public NotificationType GetNotificationType(string sessionId, StrictSide side)
		{
			var spokenNotificationSettings = this.GetSpokenNotificationSettings(sessionId, side);
			if (spokenNotificationSettings != null)
			{
				// Cached settings map to Spoken or Beep by IsSpokenEnabled; None means no settings
				// could be read for the side.
				return spokenNotificationSettings.IsSpokenEnabled ? NotificationType.Spoken : NotificationType.Beep;
			}

			return NotificationType.None;
		}

		/// <inheritdoc />
		public async Task SetNotificationType(string sessionId, StrictSide side, NotificationType notificationType, bool isSideCouplingOn)
		{
			using (var sessionDataTransaction = this.sessionStorage.GetSessionForWrite(sessionId))
			{
				var sessionData = sessionDataTransaction.Session;
				// None is never written; it exists only as a getter result.
				if (notificationType != NotificationType.None && this.IsSelectionValid(sessionData, side) &&
				    this.TryGetMediumConnectionSessionForReadIfSideConnected(sessionData, side, out var mediumConnectionSession))
				{
					var setLanguageTasks = new List<Task<bool>>
					{
						this.SetNotificationTypeAsync(sessionData, mediumConnectionSession, side, notificationType),
					};

					var oppositeSide = side.Flip();
					// Coupling and the any-success commit work as in SetOffsetLevel.
					if (isSideCouplingOn && this.IsSelectionValid(sessionData, oppositeSide) && this.HasConnection(mediumConnectionSession, oppositeSide))
					{
						setLanguageTasks.Add(this.SetNotificationTypeAsync(sessionData, mediumConnectionSession, oppositeSide, notificationType));
					}

					var results = await Task.WhenAll(setLanguageTasks).ConfigureAwait(false);
					if (results.Any(y => y))
					{
						sessionDataTransaction.Commit();
						return;
					}

					sessionDataTransaction.Rollback();
				}
			}
		}

		private async Task<bool> SetNotificationTypeAsync(SessionData sessionData, MediumConnectionSession mediumConnectionSession, StrictSide side, NotificationType notificationType)
		{
			var spokenSettings = GetTemporaryData(sessionData, side);
			// Only Spoken enables spoken output, while Beep stores false; the event reports the
			// enum name, e.g. "Spoken".
			spokenSettings.IsSpokenEnabled = notificationType == NotificationType.Spoken;

			var isSuccessful = await this.spokenNotificationUtlService.SetConfigurationAsync(mediumConnectionSession, side, spokenSettings)
				.ConfigureAwait(false);
			if (isSuccessful)
			{
				this.SetTemporaryData(sessionData, spokenSettings, side);
				this.OnSpokenNotificationSettingsChanged(sessionData.SessionId, side, "SpokenNotification.IsEnabled", notificationType.ToString());
			}
			else
			{
				this.OnSpokenNotificationOperationFailed(sessionData.SessionId, side);
			}

			return isSuccessful;
		}

		/// <inheritdoc />
		public async Task StartSpokenDemo(string sessionId, StrictSide side, string notificationName, CancellationToken cancellationToken)
		{
			// The session is read without a transaction. The demo runs only when the side is
			// selected and connected and the name has a configured duration.
			var sessionData = this.sessionStorage.GetSessionForRead(sessionId);
			if (this.IsSelectionValid(sessionData, side) &&
			    this.TryGetMediumConnectionSessionForReadIfSideConnected(sessionData, side, out var mediumConnectionSession) &&
			    this.spokenNotificationConfiguration.Value.NotificationDuration.TryGetValue(notificationName, out var demoTime))
			{
				// The started event is raised before the demo command is sent to the device.
				this.OnSpokenNotificationDemoStarted(sessionId, side);
				await this.spokenNotificationUtlService.StartSpokenDemo(mediumConnectionSession, side, notificationName)
					.ConfigureAwait(false);

				try
				{
					// Waits the configured duration. On cancellation the method returns without
					// raising the completed event, so listeners only see the start.
					await Task.Delay(demoTime, cancellationToken).ConfigureAwait(false);
				}
				catch (OperationCanceledException)
				{
					// cancellation requested
					return;
				}

				this.OnSpokenNotificationDemoCompleted(sessionId, side);
			}
		}

		// Adds a connection check to the generation 6.0 check before reading the cache; all three
		// getters of selected values use it.
		private SpokenNotificationSettingsData GetSpokenNotificationSettings(string sessionId, StrictSide side)
		{
			var sessionData = this.sessionStorage.GetSessionForRead(sessionId);

			if (this.IsSpokenNotificationAvailable(sessionId, side) && this.TryGetMediumConnectionSessionForReadIfSideConnected(sessionData, side, out _))
			{
				return GetTemporaryData(sessionData, side);
			}

			return null;
		}

		// Logs a warning for the first missing piece (session, instrument selection or the side's
		// instrument) and reports invalid.
		private bool IsSelectionValid(SessionData sessionData, StrictSide side)
		{
			if (sessionData == null)
			{
				this.Log().Warn("SessionData was not found.");
				return false;
			}

			if (sessionData.InstrumentSelection == null)
			{
				this.Log().Warn("InstrumentSelection was not found.");
				return false;
			}

			if (sessionData.InstrumentSelection.Value(side) == null)
			{
				this.Log().Warn($"Instrument is not selected on given side: {side}");
				return false;
			}

			return true;
		}

		private (IEnumerable<StrictSide> SidesWithConnectedHi, SessionData SessionData, MediumConnectionSession MediumConnectionSession)? GetConnectedSides(
			string fittingSessionId)
		{
			var sessionData = this.sessionStorage.GetSessionForRead(fittingSessionId);

			if (!this.mediumConnectionStorage.TryFindMediumConnectionId(sessionData.SessionId, out var mediumConnectionId))
			{
				this.Log().Warn("MediumConnectionId was not found.");
				return null;
			}

			var mediumConnectionSession = this.mediumConnectionStorage.GetMediumConnectionForRead(mediumConnectionId);

			if (mediumConnectionSession == null)
			{
				this.Log().Warn("MediumConnectionSession was not found.");
				return null;
			}

			return (mediumConnectionSession.ConnectionState.SidesWhere(cs => cs?.ConnectionStatus == InstrumentConnectionStatus.Connected), sessionData, mediumConnectionSession);
		}

		// Finds the session's medium connection and succeeds only if the given side is Connected.
		// The out value is null on each failure path.
		private bool TryGetMediumConnectionSessionForReadIfSideConnected(SessionData sessionData, StrictSide side, out MediumConnectionSession mediumConnectionSession)
		{
			if (!this.mediumConnectionStorage.TryFindMediumConnectionId(sessionData.SessionId, out var mediumConnectionId))
			{
				this.Log().Warn("MediumConnectionId was not found.");
				mediumConnectionSession = null;
				return false;
			}

			mediumConnectionSession = this.mediumConnectionStorage.GetMediumConnectionForRead(mediumConnectionId);

			if (mediumConnectionSession == null)
			{
				this.Log().Warn("MediumConnectionSession was not found.");
				return false;
			}

			if (!this.HasConnection(mediumConnectionSession, side))
			{
				this.Log().Warn($"Instrument was not connected on given side: {side}.");
				mediumConnectionSession = null;
				return false;
			}

			return true;
		}

		private bool HasConnection(MediumConnectionSession mediumConnectionSession, StrictSide side)
		{
			// A null connection session, a missing side state or any status other than Connected
			// all count as not connected.
			var sideConnectionSessionState = mediumConnectionSession?.ConnectionState.Value(side);

			if (sideConnectionSessionState == null)
			{
				return false;
			}

			return sideConnectionSessionState.ConnectionStatus == InstrumentConnectionStatus.Connected;
		}

		private void OnSpokenNotificationSettingsChanged(string sessionId, StrictSide side, string id, string selectedValue)
		{
			// The id string, e.g. "SpokenNotification.Language", tells subscribers which setting
			// changed.
			this.fittingEngineEventBroker.SpokenNotificationSettingsChanged(sessionId, side, id, selectedValue);
		}

		private void OnSpokenNotificationCacheUpdated(string sessionId, StrictSide side)
		{
			this.fittingEngineEventBroker.SpokenNotificationDataUpdated(sessionId, side);
		}

		private void OnSpokenNotificationOperationFailed(string sessionId, StrictSide side)
		{
			this.fittingEngineEventBroker.SpokenNotificationOperationFailed(sessionId, side);
		}

		private async Task<SpokenNotificationSettingsData> QueryUtlDataAsync(MediumConnectionSession mediumConnectionSession, StrictSide side)
		{
			// Configuration and language are queried one after the other. A null from either
			// yields null, and the separately read language replaces NotificationLanguage in the
			// configuration result.
			var configurationSettings = await this.spokenNotificationUtlService.GetConfigurationAsync(mediumConnectionSession, side).ConfigureAwait(false);
			var selectedLanguage = await this.spokenNotificationUtlService.GetSelectedLanguageAsync(mediumConnectionSession, side).ConfigureAwait(false);

			if (configurationSettings == null || selectedLanguage == null)
			{
				return null;
			}

			configurationSettings.NotificationLanguage = selectedLanguage;
			return configurationSettings;
		}

		private static SpokenNotificationSettingsData GetTemporaryData(SessionData sessionData, StrictSide side)
		{
			// Null when the session has no temporary data or the entry under the key is not a
			// SpokenNotificationSettingsData.
			return sessionData.TemporaryData?.GetGeneralValue(side, TemporaryDataKey) as SpokenNotificationSettingsData;
		}

		private void SetTemporaryData(SessionData sessionData, SpokenNotificationSettingsData configurationSettings, StrictSide side)
		{
			// Creates the container on first use; otherwise the side's existing entry is removed
			// before the new one is set.
			if (sessionData.TemporaryData == null)
			{
				sessionData.TemporaryData = new GenericSystemData();
			}
			else
			{
				this.RemoveTemporaryData(sessionData, side);
			}

			sessionData.TemporaryData.SetGeneralValue(configurationSettings, side, TemporaryDataKey);
		}

		private void RemoveTemporaryData(SessionData sessionData, StrictSide side)
		{
			// Does nothing when the session has no temporary data.
			sessionData.TemporaryData?.RemoveGeneralValue(side, TemporaryDataKey);
		}

		private void OnSpokenNotificationDemoStarted(string sessionId, StrictSide side)
		{
			// Start and completion events both pass null and false for the remaining arguments.
			this.fittingEngineEventBroker.IndicatorDemoStarted(sessionId, side, null, false);
		}

		private void OnSpokenNotificationDemoCompleted(string sessionId, StrictSide side)
		{
			this.fittingEngineEventBroker.IndicatorDemoCompleted(sessionId, side, null, false);
		}
	}
}
