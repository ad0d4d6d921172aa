/*
 * Reads and writes the tap-to-handle-calls setting on a left and a right device through a user
 * interface configuration service. Refresh works out support on construction and on each distinct
 * configuration change, then publishes it to a behavior subject. That support also needs two-way
 * audio and a local feature toggle. Enabled status comes either from a TapCall entry or from the
 * incoming and ongoing call entries, and is pushed to a second behavior subject both when it is
 * read and when it is set. Writing builds a fresh per-side dictionary from the old keys instead of
 * patching the existing one.
 */
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.UserInterfaceConfiguration;
using Syrora.OneApp.Lib.Hal.Session.Contracts;
using Syrora.OneApp.Lib.Configuration.Contracts;
using Syrora.OneApp.Lib.MobileDevice.Contracts.Bluetooth.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading;
using System.Threading.Tasks;

namespace Syrora.OneApp.Module.HearingAids.Core.DoubleTap;

public sealed class TapCallControlManager : ITapCallControlManager
{
    private readonly IUserInterfaceControlManager _userInterfaceControlManager;
    private readonly ILeAudioFeatureDetector _leAudioFeatureDetector;
    private readonly ILocalFeatureToggles _localFeatureToggles;
    /// <summary>
    /// Seeded with (null, null) so subscribers get a value at once. Only GetTapCallEnabled and
    /// SetTapCallEnabled update it; configuration changes alone do not.
    /// </summary>
    private readonly BehaviorSubject<HiData<bool?>> _tapCallStatusStream;
    /// <summary>
    /// Starts false so GetIsSupportedAsync has a value to return; the Refresh call in the
    /// constructor then overwrites it.
    /// </summary>
    private readonly BehaviorSubject<bool> _isSupportedSubject = new(false);

    public TapCallControlManager(IUserInterfaceControlManager userInterfaceControlManager, ILeAudioFeatureDetector leAudioFeatureDetector, ILocalFeatureToggles localFeatureToggles)
    {
        _userInterfaceControlManager = userInterfaceControlManager;
        _leAudioFeatureDetector = leAudioFeatureDetector;
        _localFeatureToggles = localFeatureToggles;
        _tapCallStatusStream = new(new HiData<bool?>(null, null));

        // DistinctUntilChanged drops repeated equal configurations, so Refresh, which re-reads
        // ConfigurationState, runs only when the stream's value actually changes.
        _userInterfaceControlManager.ConfigurationStream
            .DistinctUntilChanged()
            .Do(_ => Refresh())
            .Subscribe();
        // Called directly so support is computed from the current state even if the stream has not
        // emitted yet.
        Refresh();
    }

    public IObservable<HiData<bool?>> TapCallEnabledStream => _tapCallStatusStream.AsObservable();

    /// <summary>
    /// Besides returning the flags, this publishes them to TapCallEnabledStream, so reading also
    /// notifies subscribers.
    /// </summary>
    public HiData<bool?> GetTapCallEnabled()
    {
        HiData<ConfigurationData> state = _userInterfaceControlManager.ConfigurationState;

        if (state == null)
        {
            // A missing configuration gives unknown on both sides and leaves the stream untouched.
            return new HiData<bool?>(null, null);
        }

        // A missing side yields false here, whereas SetTapCallEnabled reports null for a missing
        // side.
        HiData<bool?> isEnabled = new(IsEnabledForSingleDevice(state.Left), IsEnabledForSingleDevice(state.Right));
        _tapCallStatusStream.OnNext(isEnabled);
        return isEnabled;
    }

    /// <summary>
    /// FirstAsync on a behavior subject completes with its current value, so this returns the
    /// latest Refresh result without waiting for a new one.
    /// </summary>
    public async Task<bool> GetIsSupportedAsync() => await _isSupportedSubject.FirstAsync();

    public Task<bool> SetTapCallEnabled(bool isEnabled, CancellationToken cancellationToken)
    {
        HiData<ConfigurationData> originalConfiguration = _userInterfaceControlManager.ConfigurationState;

        if (originalConfiguration == null)
        {
            // With no configuration, nothing is written or published and the task reports false.
            return Task.FromResult(false);
        }

        ConfigurationData? left = null;
        ConfigurationData? right = null;

        if (originalConfiguration.Left != null)
        {
            // Only sides that exist get a new configuration; a missing side stays null in the
            // HiData passed to SetState.
            left = GetNewConfigurationItems(originalConfiguration.Left.ConfigurationItems, isEnabled);
        }

        if (originalConfiguration.Right != null)
        {
            right = GetNewConfigurationItems(originalConfiguration.Right.ConfigurationItems, isEnabled);
        }

        HiData<ConfigurationData> configuration = new(left, right);
        // For example, with the left side present, the right missing and isEnabled true, this
        // yields (true, null).
        HiData<bool?> isEnabledStatus = new(originalConfiguration.Left == null ? null : isEnabled, originalConfiguration.Right == null ? null : isEnabled);
        // Published before SetState completes, so subscribers see the requested value even if the
        // write later reports false.
        _tapCallStatusStream.OnNext(isEnabledStatus);

        return _userInterfaceControlManager.SetState(configuration, cancellationToken);
    }

    public void Refresh()
    {
        HiData<ConfigurationData> configuration = _userInterfaceControlManager.ConfigurationState;

        if (configuration == null)
        {
            _isSupportedSubject.OnNext(false);
            return;
        }

        // Either side is enough: a left side with a TapCall key and a null right side counts as
        // supported, still subject to the two further checks.
        bool isSupported = IsSupportedForSingleDevice(configuration.Left) || IsSupportedForSingleDevice(configuration.Right);
        bool supportedAndEnabled = isSupported && _leAudioFeatureDetector.IsTwoWayAudioAvailable && _localFeatureToggles.DoubleTapControlEnabled;
        _isSupportedSubject.OnNext(supportedAndEnabled);
    }

    /// <summary>
    /// The result holds only the TapCall, IncomingContactCall and OngoingCall keys, and each only
    /// if the old set had it. Any other key in the old set is not carried over.
    /// </summary>
    private ConfigurationData GetNewConfigurationItems(IDictionary<UserInterfaceConfigurationEnums.UserInterfaceCase, ConfigurationItemValue> oldConfiguration, bool isEnabled)
    {
        Dictionary<UserInterfaceConfigurationEnums.UserInterfaceCase, ConfigurationItemValue> newSet = new();
        // TapCall is a plain switch, set to Enabled or Disabled.
        if (oldConfiguration.ContainsKey(UserInterfaceConfigurationEnums.UserInterfaceCase.TapCall))
        {
            newSet.Add(UserInterfaceConfigurationEnums.UserInterfaceCase.TapCall, isEnabled ? new ConfigurationItemValue(UserInterfaceConfigurationEnums.UserInterfaceAction.Enabled, null) : new ConfigurationItemValue(UserInterfaceConfigurationEnums.UserInterfaceAction.Disabled, null));
        }

        GetConfigurationForIncomingCall(oldConfiguration, isEnabled, newSet);
        GetConfigurationForOngoingCall(oldConfiguration, isEnabled, newSet);

        return new(newSet);
    }

    private static void GetConfigurationForIncomingCall(IDictionary<UserInterfaceConfigurationEnums.UserInterfaceCase, ConfigurationItemValue> oldConfiguration, bool isEnabled, Dictionary<UserInterfaceConfigurationEnums.UserInterfaceCase, ConfigurationItemValue> newSet)
    {
        if (!oldConfiguration.ContainsKey(UserInterfaceConfigurationEnums.UserInterfaceCase.IncomingContactCall))
        {
            return;
        }

        // When disabling and a Tap entry exists, the incoming-call action follows the Tap action.
        // The two named actions are copied as they are, and any other value becomes plain Tap.
        if (!isEnabled && oldConfiguration.TryGetValue(UserInterfaceConfigurationEnums.UserInterfaceCase.Tap, out ConfigurationItemValue oldTap))
        {
            newSet.Add(UserInterfaceConfigurationEnums.UserInterfaceCase.IncomingContactCall, oldTap.Value switch
            {
                UserInterfaceConfigurationEnums.UserInterfaceAction.TapToLdWithWindNoice => new ConfigurationItemValue(UserInterfaceConfigurationEnums.UserInterfaceAction.TapToLdWithWindNoice, null),
                UserInterfaceConfigurationEnums.UserInterfaceAction.Tap_NToldWithWindNoice => new ConfigurationItemValue(UserInterfaceConfigurationEnums.UserInterfaceAction.Tap_NToldWithWindNoice, null),
                _ => new ConfigurationItemValue(UserInterfaceConfigurationEnums.UserInterfaceAction.Tap, null),
            });
            return;
        }

        // Reached when enabling, or when disabling without a Tap entry: enabling maps to
        // AcceptCall and disabling falls back to Tap.
        newSet.Add(UserInterfaceConfigurationEnums.UserInterfaceCase.IncomingContactCall, isEnabled ? new ConfigurationItemValue(UserInterfaceConfigurationEnums.UserInterfaceAction.AcceptCall, null) : new ConfigurationItemValue(UserInterfaceConfigurationEnums.UserInterfaceAction.Tap, null));
    }

    /// <summary>
    /// Same rules as the incoming-call case, applied to OngoingCall, with EndCall as the enabled
    /// action.
    /// </summary>
    private static void GetConfigurationForOngoingCall(IDictionary<UserInterfaceConfigurationEnums.UserInterfaceCase, ConfigurationItemValue> oldConfiguration, bool isEnabled, Dictionary<UserInterfaceConfigurationEnums.UserInterfaceCase, ConfigurationItemValue> newSet)
    {
        if (!oldConfiguration.ContainsKey(UserInterfaceConfigurationEnums.UserInterfaceCase.OngoingCall))
        {
            return;
        }

        if (!isEnabled && oldConfiguration.TryGetValue(UserInterfaceConfigurationEnums.UserInterfaceCase.Tap, out ConfigurationItemValue oldTap))
        {
            newSet.Add(UserInterfaceConfigurationEnums.UserInterfaceCase.OngoingCall, oldTap.Value switch
            {
                UserInterfaceConfigurationEnums.UserInterfaceAction.TapToLdWithWindNoice => new ConfigurationItemValue(UserInterfaceConfigurationEnums.UserInterfaceAction.TapToLdWithWindNoice, null),
                UserInterfaceConfigurationEnums.UserInterfaceAction.Tap_NToldWithWindNoice => new ConfigurationItemValue(UserInterfaceConfigurationEnums.UserInterfaceAction.Tap_NToldWithWindNoice, null),
                _ => new ConfigurationItemValue(UserInterfaceConfigurationEnums.UserInterfaceAction.Tap, null),
            });
            return;
        }

        newSet.Add(UserInterfaceConfigurationEnums.UserInterfaceCase.OngoingCall, isEnabled ? new ConfigurationItemValue(UserInterfaceConfigurationEnums.UserInterfaceAction.EndCall, null) : new ConfigurationItemValue(UserInterfaceConfigurationEnums.UserInterfaceAction.Tap, null));
    }

    /// <summary>
    /// A null side counts as disabled, not unknown.
    /// </summary>
    private static bool IsEnabledForSingleDevice(ConfigurationData? configuration)
    {
        if (configuration == null)
        {
            return false;
        }

        // A TapCall entry decides alone, and the call entries are then ignored.
        if (configuration.ConfigurationItems.TryGetValue(UserInterfaceConfigurationEnums.UserInterfaceCase.TapCall, out ConfigurationItemValue tapCallConfiguration))
        {
            return tapCallConfiguration.Value == UserInterfaceConfigurationEnums.UserInterfaceAction.Enabled;
        }

        if (configuration.ConfigurationItems.TryGetValue(UserInterfaceConfigurationEnums.UserInterfaceCase.IncomingContactCall, out ConfigurationItemValue incomingCall)
            && configuration.ConfigurationItems.TryGetValue(UserInterfaceConfigurationEnums.UserInterfaceCase.OngoingCall, out ConfigurationItemValue ongoingCall))
        {
            // Both call entries must hold a value in CallValues; if either one is outside it, the
            // side reads as disabled.
            return UserInterfaceConfigurationEnums.CallValues.Contains(incomingCall.Value) && UserInterfaceConfigurationEnums.CallValues.Contains(ongoingCall.Value);
        }

        // A side with only one of the two call entries, or neither, counts as disabled.
        return false;
    }

    /// <summary>
    /// Uses the same key tests as IsEnabledForSingleDevice but checks only that the keys are
    /// present, not their values.
    /// </summary>
    private static bool IsSupportedForSingleDevice(ConfigurationData? configuration)
    {
        if (configuration == null)
        {
            return false;
        }

        return configuration.ConfigurationItems.ContainsKey(UserInterfaceConfigurationEnums.UserInterfaceCase.TapCall) ||
                    (configuration.ConfigurationItems.ContainsKey(UserInterfaceConfigurationEnums.UserInterfaceCase.IncomingContactCall) && configuration.ConfigurationItems.ContainsKey(UserInterfaceConfigurationEnums.UserInterfaceCase.OngoingCall));
    }
}
