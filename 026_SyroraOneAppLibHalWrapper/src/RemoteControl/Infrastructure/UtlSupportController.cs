using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState.HiStatus;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState.ChangeDetection;
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Syrora.OneApp.Lib.Storage.Contracts;
using Syrora.OneApp.Lib.Storage.Contracts.Database;
using DynamicData.Kernel;
using System.Reactive.Linq;
using System.Runtime.CompilerServices;
using System.Text;

namespace Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Infrastructure;

/// <summary>
/// Provides the controlling logic for the UTL support on a specific HI
/// Stores and gathers the support from somewhere when appropriate all sticks together nicely.
/// </summary>
public sealed class UtlSupportController : IUtlSupportController
{
    private readonly ISessionStateTracker _sessionStateTracker;
    private readonly IHiChangeDetector _hiChangeDetector;
    private readonly IRepository<UtlSupportStoreable> _utlSupportRepository;
    private readonly IVersionTrackingWrapper _versionTrackingWrapper;
    /// <summary>
    /// Null means no service list is known yet; every ServiceSupported overload then answers false.
    /// </summary>
    private Dictionary<string, Version>? _supportedUtlServices;
    private readonly IAppLogger<UtlSupportController> _logger;
    /// <summary>
    /// Shared with UtlSupportMigrationWorker, which writes migrated data under the same id; both
    /// must stay equal or migrated services are never read back.
    /// </summary>
    private readonly Guid _cacheId = new("1d8fbb39-3252-4aa5-84a3-17b71436a5b3");

    /// <summary>
    /// Ctor.
    /// </summary>
    /// <param name="sessionStateTracker">sessionStateTracker.</param>
    /// <param name="hiChangeDetector">hiChangeDetector</param>
    /// <param name="utlSupportRepository">persistnace for utl support services</param>
    /// <param name="versionTrackingWrapper">appVersion Storage</param>
    /// <param name="logger">logger</param>
    public UtlSupportController(ISessionStateTracker sessionStateTracker, IHiChangeDetector hiChangeDetector, IRepository<UtlSupportStoreable> utlSupportRepository, IVersionTrackingWrapper versionTrackingWrapper, IAppLogger<UtlSupportController> logger)
    {
        _sessionStateTracker = sessionStateTracker;
        _hiChangeDetector = hiChangeDetector;
        _utlSupportRepository = utlSupportRepository;
        _logger = logger;
        _versionTrackingWrapper = versionTrackingWrapper;
        SubscribeSupportedUtlServiceStream();
    }

    /// <inheritdoc/>
    public bool ServiceSupported(string serviceName)
    {
        return _supportedUtlServices?.ContainsKey(serviceName) ?? false;
    }

    /// <inheritdoc/>
    public bool ServiceSupported(string serviceName, Version minimalVersion)
    {
        if (_supportedUtlServices == null)
        {
            return false;
        }

        if (_supportedUtlServices.TryGetValue(serviceName, out var utlServiceVersion))
        {
            // Only Major and Minor are compared, so a minimal version of 2.1.5 is met by 2.1.0.
            return utlServiceVersion.Major > minimalVersion.Major ||
                   (utlServiceVersion.Major == minimalVersion.Major &&
                   utlServiceVersion.Minor >= minimalVersion.Minor);
        }

        return false;
    }

    /// <summary>
    /// Called from the constructor, so the first storage read starts as soon as the controller
    /// exists.
    /// </summary>
    private void SubscribeSupportedUtlServiceStream()
    {
        // Two Sources of information regarding the utl service versions
        // Option 1 =>
        //  Through the “Connected” state of the TWS – this is the preferred approach because this is quicker
        //  However, this requires “dice” connection so this is not possible in all cases.
        var fromHearingInstruments = _sessionStateTracker
            .WhenStatusChangesTo<ActivatedStatus>()
            .FirstAsync()
            .Select(s => s.LeftConnectionStatus as ActivatedStatus ?? s.RightConnectionStatus as ActivatedStatus)
            .Do(_ => _logger.Debug("Reading UTL services from Hearing Aids"))
            .Select(status => status?.CompatibleServices?.ToDictionary(s => s.Name, s => s.Version))
            .Do(SaveToStorage)
            .Do(data => LogUtlServices("Read from Hearing Aids", data));

        // Option 2 =>
        //  When a change of the hearing instruments is detected, the stored services are removed
        //  and the services are read again on the next activation.
        var fromStorage = Observable.Return(new Dictionary<string, Version>())
            .Do(_ => RemoveFromStorage())
            .Do(_ => _supportedUtlServices = null)
            .Do(_ => _logger.Debug("Removed UTL services from storage, waiting for new activation"))
            .Concat(fromHearingInstruments);

        // Combine both options to get most responsive: Connected event translation-layer data (1), HI data (2) or No services at all due reset event.
        var aggregatedSource = _hiChangeDetector
            .Select(state => state != HiChangeType.None)
            .SwitchStream(s => s, fromStorage);

        // Supported Utl services from storage only after the app launches / restores for the first time
        var preBackupFetch = Observable.FromAsync(RetrieveFromStorage)
            .Do(data => LogUtlServices("Read initially from storage", data))
            .SwitchStream(values => !values.IsNullOrEmpty(), Observable.Return, fromHearingInstruments)
            .Concat(aggregatedSource);

        preBackupFetch
            .Do(data => LogUtlServices("Last published services", data))
            .Subscribe(newValues => _supportedUtlServices = newValues);
    }

    private void SaveToStorage(Dictionary<string, Version>? utlServices)
    {
        // Null or empty lists are never written, so an activation without compatible services
        // leaves the stored list untouched.
        if (utlServices == null || utlServices.Count == 0)
        {
            return;
        }

        // Not awaited; a failed write goes unobserved and the in-memory list is published
        // regardless.
        _utlSupportRepository.PutAsync(new UtlSupportStoreable(_cacheId, utlServices));
    }

    private void RemoveFromStorage()
    {
        _utlSupportRepository.DeleteAsync(_cacheId);
    }

    private async Task<Dictionary<string, Version>?> RetrieveFromStorage()
    {
        // After the first launch of a new app version stored data is ignored, which forces a fresh
        // read from the hearing aids.
        if (_versionTrackingWrapper.IsFirstEverLaunchForCurrentVersion)
        {
            return new Dictionary<string, Version>();
        }

        var result = await _utlSupportRepository.GetAsync(_cacheId);
        return result?.UtlServices;
    }

    private void LogUtlServices(string context, IReadOnlyDictionary<string, Version>? services)
    {
        StringBuilder logBuilder = new StringBuilder()
            .Append("All UTL Services from: ")
            .Append(context);

        // The context is appended without a line break, so the first service follows it on the
        // same line.
        services?.ForEach(s => logBuilder.AppendLine($"Name: {s.Key}, version {s.Value}"));

        _logger.Debug(logBuilder.ToString());
    }
}
