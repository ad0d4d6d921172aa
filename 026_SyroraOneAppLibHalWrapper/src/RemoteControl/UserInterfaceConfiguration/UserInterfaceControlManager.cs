/*
 * Keeps a cached copy of each hearing instrument's user interface configuration, left and right.
 * The copy is loaded from the controller at construction and again when the session tracker
 * reports a matching connection state. Every loaded or merged snapshot goes out through a
 * BehaviorSubject, and a subscription copies it back into the cached field. SetState writes
 * through the controller and, on success, merges only the sent values into the cached items. A
 * one-slot semaphore makes loads and support checks run one at a time.
 */
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState.HiStatus;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading;
using System.Threading.Tasks;

using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.UserInterfaceConfiguration;
using Syrora.OneApp.Lib.Hal.Session.Contracts;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;

namespace Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.UserInterfaceConfiguration;

/// <summary>
/// The <see cref="IUserInterfaceControlManager" /> keeps the user interface configuration of both left and right hearing instruments.
/// </summary>
internal sealed class UserInterfaceControlManager : IUserInterfaceControlManager
{
    /// <inheritdoc cref="IUserInterfaceControlManager" />
    public HiData<ConfigurationData> ConfigurationState => _configurationState;

    /// <inheritdoc cref="IUserInterfaceControlManager" />
    public IObservable<HiData<ConfigurationData>> ConfigurationStream =>
        _configurationStream.AsObservable();

    private readonly IUserInterfaceController _userInterfaceController;

    /// <summary>
    /// Latest snapshot, assigned by loads, by Refresh and by the stream subscription.
    /// </summary>
    private HiData<ConfigurationData> _configurationState;
    /// <summary>
    /// Replays the latest snapshot to new subscribers, starting from an empty pair.
    /// </summary>
    private readonly BehaviorSubject<HiData<ConfigurationData>> _configurationStream;
    private readonly SemaphoreSlim _semaphore = new(1, 1);

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="sessionStateTracker">Session state tracking for connection status</param>
    /// <param name="userInterfaceController">User interface controller that directly interfaces with HAL</param>
    public UserInterfaceControlManager(
        ISessionStateTracker sessionStateTracker,
        IUserInterfaceController userInterfaceController)
    {
        _userInterfaceController = userInterfaceController;
        // Both sides start null, so SetState throws until a load returns data for at least one
        // side.
        _configurationState = new(null, null);
        _configurationStream = new(new HiData<ConfigurationData>(null, null));
        // Each distinct session state that passes the filter is handed to InitializeAsync for a
        // fresh load.
        sessionStateTracker
            .Where(x => x.HasPairedHi() && x.LeftConnectionStatus is ActivatedStatus || x.RightConnectionStatus is ActivatedStatus)
            .DistinctUntilChanged()
            .DoAsync(_ => InitializeAsync())
            .Subscribe();
        // UpdateCurrentState only publishes, so this subscription is what puts merged values into
        // the cached field.
        _configurationStream
            .DistinctUntilChanged()
            .Subscribe(value => _configurationState = value);
        // Starts a first load without waiting for a session event.
        InitializeAsync();
    }

    /// <inheritdoc cref="IUserInterfaceControlManager" />
    public async Task<bool> Refresh()
    {
        _configurationState = await GetConfigurationValues();
        // True when at least one side returned configuration.
        return _configurationState?.Left != null || _configurationState?.Right != null;
    }

    /// <inheritdoc cref="IUserInterfaceControlManager" />
    public async Task<bool> SetState(
        HiData<ConfigurationData> newState,
        CancellationToken token)
    {
        // A snapshot with neither side loaded is treated as unsupported.
        if (_configurationState is { Left: null, Right: null })
            throw new InvalidOperationException("User interface control is unsupported.");
        if (newState is null || (newState.Left?.ConfigurationItems is null && newState.Right?.ConfigurationItems is null))
            throw new InvalidOperationException("Cannot save null or empty user interface configuration.");
        var result = await _userInterfaceController.SetConfiguration(newState, token);
        // The cache changes only when the controller reports a successful write.
        if (result) UpdateCurrentState(newState);
        return result;
    }

    /// <inheritdoc cref="IUserInterfaceControlManager" />
    public async Task<bool> IsSupported()
    {
        // Waits behind any running load, so the answer reflects that load's result.
        await _semaphore.WaitAsync();
        try
        {
            return _configurationState?.Left != null || _configurationState?.Right != null;
        }
        finally
        {
            _semaphore.Release();
        }
    }

    private async Task InitializeAsync()
    {
        await GetConfigurationValues();
    }

    private async Task<HiData<ConfigurationData>> GetConfigurationValues()
    {
        await _semaphore.WaitAsync();
        try
        {
            // Each fetched snapshot is stored and then published, so subscribers see every fetch.
            _configurationState = await _userInterfaceController.GetConfiguration();
            _configurationStream.OnNext(_configurationState);
            return _configurationState;
        }
        finally
        {
            _semaphore.Release();
        }
    }

    private void UpdateCurrentState(HiData<ConfigurationData> newState)
    {
        if ((newState.Left?.ConfigurationItems is null) && newState.Right?.ConfigurationItems is null)
            return;

        // Each side is merged separately against its own cached items.
        var leftConfigData = GetNewConfigurationData(newState.Left?.ConfigurationItems, _configurationState.Left?.ConfigurationItems);
        var rightConfigData = GetNewConfigurationData(newState.Right?.ConfigurationItems, _configurationState.Right?.ConfigurationItems);
        // The with expression keeps any other members of the cached record.
        var updatedValues = _configurationState with { Left = leftConfigData, Right = rightConfigData };
        _configurationStream.OnNext(updatedValues);
    }

    private static ConfigurationData GetNewConfigurationData(
        IDictionary<UserInterfaceConfigurationEnums.UserInterfaceCase,
            ConfigurationItemValue>? newConfigurationItems,
        IDictionary<UserInterfaceConfigurationEnums.UserInterfaceCase,
            ConfigurationItemValue>? existingConfigurationItems)
    {
        // If either side is null, the cached items are copied unchanged, or null is returned when
        // nothing is cached, so values sent for a side with no cache are dropped.
        if (newConfigurationItems is null || existingConfigurationItems is null)
            return existingConfigurationItems == null ? null : new ConfigurationData(existingConfigurationItems.ToDictionary());
        Dictionary<UserInterfaceConfigurationEnums.UserInterfaceCase, ConfigurationItemValue> combinedConfigItems = new();
        // Only existing keys are kept. For example, existing {A:1, B:2} merged with new {B:5, C:7}
        // gives {A:1, B:5}.
        foreach (var (key, currentValue) in existingConfigurationItems)
        {
            if (newConfigurationItems.TryGetValue(key, out var newConfigData))
            {
                // Replaces only Value and keeps the other members of the cached item.
                combinedConfigItems.Add(key, currentValue with { Value = newConfigData.Value });
            }
            else
            {
                combinedConfigItems.Add(key, currentValue);
            }
        }
        return new ConfigurationData(combinedConfigItems);
    }
}
