/*
 * Keeps the hearing aids' double-tap setting and its copy in app preferences in step. Start
 * subscribes a reactive pipeline driven by a boolean subject. The false branch waits until all
 * instruments are activated, reads the state once, stores it and pushes true. The true branch
 * waits for a hearing aid change, then clears the stored state and pushes false. UpdateState
 * writes a new state to the devices and relies on IsEnabled having recorded the last read state,
 * so disabling can remember which sides were on.
 */
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState.HiStatus;
using Syrora.OneApp.Lib.Configuration.Contracts;
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.UserInterfaceConfiguration;
using Syrora.OneApp.Lib.Hal.Session.Contracts;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState.ChangeDetection;
using Syrora.OneApp.Lib.InternalFramework.AppLifecycleServices;
using Syrora.OneApp.Lib.MobileDevice.Contracts.Bluetooth.Services;
using Syrora.OneApp.Lib.Storage.Contracts.AppPreferences;

namespace Syrora.OneApp.Module.HearingAids.Core.DoubleTap;

/// <summary>
/// None means no side is active. The other values name the active side or sides.
/// </summary>
public enum DoubleTapState
{
    None,
    Both,
    Left,
    Right
}

public interface IDoubleTapStateHandler
{
    bool IsFeatureSupported();
    Task<bool?> IsEnabled();
    Task<bool> UpdateState(bool toGranted, CancellationToken token);
}

public sealed class DoubleTapStateHandler(
    IPreferencesWrapper preferences,
    IDoubleTapManager doubleTapManager,
    ISessionStateTracker sessionStateTracker,
    IHiChangeDetector hiChangeDetector,
    ILocalFeatureToggles featureToggles,
    IAppLogger<DoubleTapStateHandler> logger,
    ILeAudioFeatureDetector leAudioFeatureDetector) : IDoubleTapStateHandler, IAppReadyService, IDisposable
{
    /// <summary>
    /// Each pushed value selects the next branch in SwitchStream. The reset branch pushes false and
    /// the read branch pushes true, so the pipeline alternates between them.
    /// </summary>
    private readonly ISubject<bool> _storageControlSubject = new Subject<bool>();

    /// <summary>
    /// Both keys hold a state's enum name, written with ToString and read back with Enum.Parse.
    /// </summary>
    internal const string StorageKeyCurrentState = "DoubleTap_State";
    internal const string StorageKeySavedPreference = "DoubleTap_PreviousState";

    /// <summary>
    /// Set only by IsEnabled. While it is null, disabling saves no preference.
    /// </summary>
    private DoubleTapState? _lastReadState;
    
    private IDisposable? _subscription;


    public void Start()
    {
        _subscription = SubscribeToStorageUpdate();
    }

    public void Dispose()
    {
        _subscription?.Dispose();
    }

    public bool IsFeatureSupported()
        => doubleTapManager.IsSupported() 
           && leAudioFeatureDetector.IsLeAudioAvailable 
           && featureToggles.DoubleTapControlEnabled;

    public async Task<bool?> IsEnabled()
    {
        var data = await doubleTapManager.GetState();

        logger.Debug("Reading double tap state from HIs, left status: {Left} right status: {Right}", data.Left, data.Right);
        var state = data.ToDoubleTapState();
        // Remembered so that a later UpdateState(false) can save which sides were on.
        _lastReadState = state;
        return state.ToBool();
    }

    public Task<bool> UpdateState(bool toGranted, CancellationToken token)
    {
        if (toGranted)
        {
            // Re-enabling restores the sides saved by the last disable, or Both if none were
            // saved. For example, after disabling from Left, it writes Left.
            var newState = HasSavedValue(StorageKeySavedPreference) ? RetrieveFromStorage(StorageKeySavedPreference) : DoubleTapState.Both;
            return SaveStateToCoreWhenSet(newState);
        }

        // Only an active state is saved, so disabling when already off keeps the earlier saved
        // sides.
        if (_lastReadState.HasValue && _lastReadState.Value != DoubleTapState.None) SaveToStorage(StorageKeySavedPreference, _lastReadState.Value);

        return SaveStateToCoreWhenSet(DoubleTapState.None);

        // The devices are written first. The current-state key changes only when SetState reports
        // success, so a failed write leaves storage as it was.
        async Task<bool> SaveStateToCoreWhenSet(DoubleTapState newState)
        {
            var isSet = await doubleTapManager.SetState(newState.ToHiData(), token);
            if (isSet) SaveToStorage(StorageKeyCurrentState, newState);
            return isSet;
        }
    }

    private IDisposable SubscribeToStorageUpdate()
    {
        // A change of type None is ignored. Any other change removes the stored state and pushes
        // false, which switches to the read branch.
        var resetOnHiChange = hiChangeDetector
            .Where(t => t != HiChangeType.None)
            .Do(_ => logger.Debug("Detected change in Hearing Aids. Resetting data"))
            .Do(_ => ClearSavedState(StorageKeyCurrentState))
            .Do(_ => _storageControlSubject.OnNext(false))
            .Select(_ => Unit.Default);

        // FirstAsync takes only the first all-activated report, so each entry into this branch
        // reads the devices once.
        var readFromHearingAids = sessionStateTracker.WhenAllInstrumentsStateIs<ActivatedStatus>()
            .FirstAsync()
            .Do(state => logger.Debug(
                    "Reading double tap state from HIs, left status: {LeftConnectionStatus} right status: {RightConnectionStatus}",
                    state.LeftConnectionStatus, state.RightConnectionStatus))
            .SelectAsync(_ => doubleTapManager.GetState())
            .Select(data => data.ToDoubleTapState())
            .Do(newState => logger.Debug("Read new state from Hearing Aids: {NewState}", newState))
            .Do(newState => SaveToStorage(StorageKeyCurrentState, newState))
            .Select(_ => Unit.Default)
            .Do(_ => _storageControlSubject.OnNext(true));

        // A stored current state at start skips the device read and goes straight to watching for
        // changes.
        return _storageControlSubject
            .StartWith(HasSavedValue(StorageKeyCurrentState)) // See if there's previous values in storage on app start/resume
            .Do(dataInStorage => logger.Debug("Storage updated. Has data {DataInStorage}", dataInStorage))
            .SwitchStream(hasData => hasData, resetOnHiChange, readFromHearingAids)
            .Where(_ => doubleTapManager.IsSupported())
            .Subscribe();
    }

    private void SaveToStorage(string key, DoubleTapState newState) => preferences.Set(key, newState.ToString());
    private void ClearSavedState(string key) => preferences.RemoveKey(key);
    private bool HasSavedValue(string key) => preferences.HasKey(key);
    /// <summary>
    /// The empty-string fallback is not a state name and Enum.Parse throws on it. Callers therefore
    /// check HasSavedValue first.
    /// </summary>
    private DoubleTapState RetrieveFromStorage(string key) =>
        Enum.Parse<DoubleTapState>(preferences.Get(key, string.Empty));
}
