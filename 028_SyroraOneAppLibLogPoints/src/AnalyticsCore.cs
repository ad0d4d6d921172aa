/*
 * Forwards analytics events and target-country changes to an analytics wrapper, but only after a
 * one-time initialization has configured that wrapper. The initialization is a replayed,
 * connectable observable that stays idle until the first tracked event connects it. When it runs,
 * it reads the user's country, builds the configuration and merges telemetry data from all
 * providers. Events and country changes are buffered in replay subjects and piped to the wrapper
 * through two subscriptions made in the constructor.
 */
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Syrora.OneApp.Lib.LogPoints.Configuration;
using Syrora.OneApp.Lib.LogPoints.Contracts.Telemetry;
using Syrora.OneApp.Lib.LogPoints.Core;
using Syrora.OneApp.Lib.LogPoints.Core.BaseEvents;
using Syrora.OneApp.Lib.Networking.Contracts.CCS.Caching;
using Galmeria.DataDriven.Analytics.Base.Logging;
using CollectionsGenericDictionary = System.Collections.Generic.Dictionary<string, string>;

namespace Syrora.OneApp.Lib.LogPoints;

internal sealed class AnalyticsCore : IAnalyticsCore, IDataEventAnalytics
{
    private readonly IAnalyticsConfigurationProvider _configurationProvider;
    private readonly ILogger _analyticsLogger;
    private readonly IUserLocalizationParameterProvider _userLocalizationParameterProvider;
    private readonly IEnumerable<ITelemetryDataProvider> _telemetryDataProviders;
    private readonly IAnalyticsWrapper _analyticsWrapper;

    private readonly IConnectableObservable<bool> _initialization;

    private IDisposable _connection;

    /// <summary>
    /// Unbounded buffer, so events tracked before initialization completes remain available.
    /// </summary>
    private readonly ISubject<OneAppBaseEvent> _eventQueue = new ReplaySubject<OneAppBaseEvent>();
    /// <summary>
    /// Replays only the most recent country to a new subscriber.
    /// </summary>
    private readonly ISubject<string> _countryChangeQueue = new ReplaySubject<string>(1);

    public AnalyticsCore(IAnalyticsConfigurationProvider configurationProvider, ILogger analyticsLogger, IAnalyticsWrapper analyticsWrapper,
        IEnumerable<ITelemetryDataProvider> telemetryDataProviders,
        IUserLocalizationParameterProvider userLocalizationParameterProvider)
    {
        _configurationProvider = configurationProvider;
        _analyticsLogger = analyticsLogger;
        _analyticsWrapper = analyticsWrapper;
        _telemetryDataProviders = telemetryDataProviders;
        _userLocalizationParameterProvider = userLocalizationParameterProvider;

        // Replay(1) lets both pipelines and any later subscriber see the single initialization
        // result; nothing runs until Connect.
        _initialization =
            Observable.FromAsync(Initialize)
                .Replay(1);

        _initialization
            .SwitchStream(
                x => x,
                _eventQueue,
                null)
            .Do(_analyticsWrapper.TrackEvent)
            .Subscribe();

        _initialization
            .SwitchStream(x => x, _countryChangeQueue, null)
            .Do(country => _analyticsWrapper.ChangeTargetCountry(country))
            .Subscribe();
    }

    public void TrackEvent(OneAppBaseEvent analyticsEvent)
    {
        // Only this method connects, so Initialize first runs on the first tracked event; country
        // changes alone never start it.
        if (_connection is null)
        {
            _connection = _initialization.Connect();
        }

        _eventQueue.OnNext(analyticsEvent);
    }

    public void ChangeTargetCountry(string targetCountry)
    {
        _countryChangeQueue.OnNext(targetCountry);
    }

    private async Task<bool> Initialize()
    {
        var country = _userLocalizationParameterProvider.UserCountry;
        var configuration = await _configurationProvider.CreateConfiguration();
        var additionalTelemetryData = GetAdditionalTelemetryData();
        _analyticsWrapper.Initialize(configuration, country, additionalTelemetryData, _analyticsLogger);
        return true;
    }

    /// <summary>
    /// Duplicate keys across providers keep the first value in provider order: {k:1} then {k:2}
    /// yields k=1.
    /// </summary>
    private CollectionsGenericDictionary GetAdditionalTelemetryData()
    {
        return _telemetryDataProviders
            .SelectMany(dictionary => dictionary.AdditionalTelemetryData)
            .ToLookup(pair => pair.Key, pair => pair.Value)
            .ToDictionary(group => group.Key, group => group.First());
    }
}
