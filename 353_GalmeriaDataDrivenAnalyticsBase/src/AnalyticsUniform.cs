/*
 * Shares initialization, event queuing, filtering and serial numbering between platform
 * subclasses. A subclass's Initialize calls InitializeUniform, which configures the file cache,
 * the serial-number storage and the orchestrator; then, under _gate, it installs the configuration
 * and drains the waiting queue. Outside the lock it runs the telemetry step and replays the queued
 * events. TrackEvent queues events until initialization is done and records them directly after
 * that. Record filters each event, takes and saves its serial number under _gate, then hands the
 * event to the orchestrator outside the lock; any failure is logged, never thrown.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Galmeria.DataDriven.Analytics.Base;
using Galmeria.DataDriven.Analytics.Base.Logging;
using Galmeria.DataDriven.Analytics.Config;
using Galmeria.DataDriven.Analytics.Engine;
using Galmeria.DataDriven.Analytics.Telemetry;

namespace Galmeria.DataDriven.Analytics
{
    /// <summary>
    /// The analytics engine every platform shares. Events tracked before initialization wait and
    /// are recorded once it is done. An event is recorded only when the whitelist (if not empty)
    /// names it with its version, and a personal event only when a personal installation id is
    /// configured; each gets the next serial number of its name.
    /// </summary>
    public abstract class AnalyticsUniform
    {
        protected readonly IDeviceInfoProviderBase _deviceInfoProvider;
        private readonly ILoggingFacility _loggingFacility;
        private readonly IAnalyticsOrchestrator _analyticsOrchestrator;
        private readonly ISettingsProvider _settingsProvider;
        private readonly IFileCacheConfigurationHandler _fileCacheConfigurationHandler;
        /// <summary>
        /// Not readonly: when the constructor receives no storage, InitializeUniform creates a JSON
        /// file store in the cache directory.
        /// </summary>
        private IFileStorage<EventSerialNumbers> _eventSerialNumbersStorage;
        /// <summary>
        /// Guards _pending, _configuration, _whitelist, _serialNumbers, _targetCountry and the
        /// switch of IsInitialized.
        /// </summary>
        private readonly object _gate = new object();
        /// <summary>
        /// Events tracked before initialization, kept in arrival order.
        /// </summary>
        private readonly List<EventBase> _pending = new List<EventBase>();
        private AnalyticsConfiguration _configuration;
        /// <summary>
        /// Keyed by (event name, version) pairs; an empty set lets every event through.
        /// </summary>
        private HashSet<(string, Version)> _whitelist;
        private EventSerialNumbers _serialNumbers;
        private string _targetCountry;

        protected AnalyticsUniform(ISettingsProvider settingsProvider, IDeviceInfoProviderBase deviceInfoProvider)
            : this(new LoggingFacility(), settingsProvider, deviceInfoProvider)
        {
        }

        internal AnalyticsUniform(ILoggingFacility loggingFacility, ISettingsProvider settingsProvider, IDeviceInfoProviderBase deviceInfoProvider)
            : this(loggingFacility, new FileAnalyticsOrchestrator(loggingFacility), settingsProvider, deviceInfoProvider)
        {
        }

        /// <summary>
        /// A null logging facility or cache handler is replaced with a default, and a null
        /// orchestrator throws. The settings and device providers are stored as given, and null
        /// serial-number storage is resolved at initialization.
        /// </summary>
        internal AnalyticsUniform(ILoggingFacility loggingFacility, IAnalyticsOrchestrator analyticsOrchestrator, ISettingsProvider settingsProvider, IDeviceInfoProviderBase deviceInfoProvider, IFileCacheConfigurationHandler fileCacheConfigurationHandler = null, IFileStorage<EventSerialNumbers> eventSerialNumbersStorage = null)
        {
            _loggingFacility = loggingFacility ?? new LoggingFacility();
            _analyticsOrchestrator = analyticsOrchestrator ?? throw new ArgumentNullException(nameof(analyticsOrchestrator));
            _settingsProvider = settingsProvider;
            _deviceInfoProvider = deviceInfoProvider;
            _fileCacheConfigurationHandler = fileCacheConfigurationHandler ?? new FileCacheConfigurationHandler();
            _eventSerialNumbersStorage = eventSerialNumbersStorage;
        }

        public bool IsInitialized { get; private set; }

        public abstract void Initialize(AnalyticsConfiguration configuration, string targetCountry, bool skipTelemetryEvent = false, Dictionary<string, string> optionalTelemetryData = null, ILogger logger = null);

        /// <summary>The platform's telemetry event, tracked once at initialization unless skipped.</summary>
        internal abstract void TrackTelemetry(ILoggingFacility loggingFacility, Dictionary<string, string> optionalTelemetryData);

        /// <summary>
        /// A null configuration throws before any state changes.
        /// </summary>
        protected void InitializeUniform(AnalyticsConfiguration configuration, string targetCountry, bool skipTelemetryEvent, Dictionary<string, string> optionalTelemetryData, ILogger logger, IMachineInfoProvider machineInfoProvider)
        {
            if (configuration == null)
            {
                throw new ArgumentNullException(nameof(configuration));
            }

            _loggingFacility.SetLogger(logger);
            // This must come before the next line, which builds the serial-number path from
            // CacheDirectory.
            _fileCacheConfigurationHandler.Configure(configuration);
            // ??= keeps injected storage, and on repeated initialization it keeps the first file
            // store.
            _eventSerialNumbersStorage ??= new JsonFileStorage<EventSerialNumbers>(Path.Combine(_fileCacheConfigurationHandler.CacheDirectory, "serial-numbers.json"));
            // The machine id passed here is null when the provider yields no non-empty
            // identifiers.
            _analyticsOrchestrator.Configure(configuration, _fileCacheConfigurationHandler, _settingsProvider, MachineId(machineInfoProvider));

            List<EventBase> pending;
            // Everything is installed under one lock, so TrackEvent sees either the uninitialized
            // state (and queues) or the full configuration.
            lock (_gate)
            {
                _configuration = configuration;
                _whitelist = new HashSet<(string, Version)>(configuration.EventWhitelist);
                // Reads the serial numbers that Record saves after each event.
                _serialNumbers = _eventSerialNumbersStorage.Load();
                _targetCountry = targetCountry;
                IsInitialized = true;
                // The queue is copied and cleared so the replay below runs without holding _gate;
                // Record takes the lock itself for each event.
                pending = _pending.ToList();
                _pending.Clear();
            }

            _loggingFacility.Log(LogLevel.Info, $"Analytics initialized for {configuration.ApplicationName} ({targetCountry})");
            // The telemetry step runs before the queued events are replayed.
            if (!skipTelemetryEvent)
            {
                TrackTelemetry(_loggingFacility, optionalTelemetryData);
            }

            // Queued events are replayed in tracking order. Events tracked on other threads after
            // IsInitialized was set go straight to Record and may be recorded before these.
            foreach (var waiting in pending)
            {
                Record(waiting);
            }
        }

        /// <summary>
        /// The country is read per event inside Record, so the change applies to events recorded
        /// afterwards. Set before initialization, it is overwritten by InitializeUniform's
        /// argument.
        /// </summary>
        public void ChangeTargetCountry(string targetCountry)
        {
            lock (_gate)
            {
                _targetCountry = targetCountry;
            }
        }

        /// <summary>
        /// Null throws even before initialization.
        /// </summary>
        public void TrackEvent<TEvent>(TEvent analyticsEvent) where TEvent : EventBase
        {
            if (analyticsEvent == null)
            {
                throw new ArgumentNullException(nameof(analyticsEvent));
            }

            // The flag check and the enqueue share one lock with the drain in InitializeUniform,
            // so no event can be queued after the queue was copied.
            lock (_gate)
            {
                if (!IsInitialized)
                {
                    _pending.Add(analyticsEvent);
                    return;
                }
            }

            Record(analyticsEvent);
        }

        private void Record(EventBase analyticsEvent)
        {
            try
            {
                long serialNumber;
                string country;
                lock (_gate)
                {
                    // An empty whitelist records every event. With {("Click", 1.0)}, a Click event
                    // of version 2.0 is dropped.
                    if (_whitelist.Count > 0 && !_whitelist.Contains((analyticsEvent.EventName, analyticsEvent.EventVersion)))
                    {
                        _loggingFacility.Log(LogLevel.Debug, $"{analyticsEvent.EventName} {analyticsEvent.EventVersion} is not whitelisted; not recorded");
                        return;
                    }

                    // A personal (non-anonymous) event needs a configured personal installation
                    // id.
                    if (!analyticsEvent.PrivacyContext.IsAnonymous && !_configuration.ApplicationInstallationIds.personalId.HasValue)
                    {
                        _loggingFacility.Log(LogLevel.Warning, $"{analyticsEvent.EventName} is personal but no personal installation id is configured; not recorded");
                        return;
                    }

                    // Numbering is per event name. Filtered events above consume no number, and
                    // the state is saved after every increment.
                    serialNumber = _serialNumbers.Next(analyticsEvent.EventName);
                    _eventSerialNumbersStorage.Save(_serialNumbers);
                    country = _targetCountry;
                }

                // Called outside the lock with the serial number and country captured inside it,
                // so a concurrent ChangeTargetCountry does not alter this event.
                _analyticsOrchestrator.Record(analyticsEvent, country, serialNumber);
            }
            catch (Exception e)
            {
                // Failures in filtering, numbering, saving or the orchestrator are logged and
                // swallowed. If saving throws after Next, that number is used up without the event
                // being recorded.
                _loggingFacility.LogException(e);
            }
        }

        /// <summary>A stable id of the machine: a hash of its identifiers, never the identifiers themselves.</summary>
        private static string MachineId(IMachineInfoProvider machineInfoProvider)
        {
            // A null provider, null infos, or only null or empty strings give a null id.
            var infos = machineInfoProvider?.GetInfos()?.Where(i => !string.IsNullOrEmpty(i)).ToArray();
            if (infos == null || infos.Length == 0)
            {
                return null;
            }

            // Identifiers are joined with '|' and hashed with SHA-256, giving 64 upper-case hex
            // characters; ["A","B"] hashes "A|B", so the order of the identifiers matters.
            return Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(string.Join("|", infos))));
        }
    }
}
