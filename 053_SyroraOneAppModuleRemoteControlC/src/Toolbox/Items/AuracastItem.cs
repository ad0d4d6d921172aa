/*
 * Toolbox entry for Auracast. It is supported only when the asynchronous feature toggle and the
 * Auracast manager both agree. During tracking, the Auracast state stream keeps IsSelected
 * current. A press then either opens the existing controls or starts the Auracast flow, depending
 * on that flag.
 */
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Syrora.OneApp.Lib.Diagnostics.Contracts.PerformanceMeasurement;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Auracast;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Program;
using Syrora.OneApp.Lib.Networking.Contracts;
using Syrora.OneApp.Module.RemoteControl.Core.Root;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;

namespace Syrora.OneApp.Module.RemoteControl.Core.Toolbox.Items;

public sealed class AuracastItem : ToolboxItem
{
    private readonly IFeatureToggleService _featureToggleService;
    private readonly IRemoteControlEntryFlow _remoteControlEntryFlow;
    private readonly IAuracastManager _auracastManager;

    [Reactive] public bool IsEnabled { get; set; }
    [Reactive] public bool IsSelected { get; set; }

    public AuracastItem(IAppLogger<AuracastItem> logger, IPerformanceMeasurementService performanceMeasurementService, IFeatureToggleService featureToggleService, IRemoteControlEntryFlow remoteControlEntryFlow, IAuracastManager auracastManager) : base(logger, performanceMeasurementService)
    {
        _featureToggleService = featureToggleService;
        _remoteControlEntryFlow = remoteControlEntryFlow;
        _auracastManager = auracastManager;
        IsEnabled = true;
    }

    public override FeatureType FeatureType => FeatureType.Auracast;

    public override IObservable<bool> IsSupported(HearingAidProgram program)
    {
        // Because of the && short-circuit, the manager is not asked about support when the toggle
        // is off.
        async Task<bool> GetFeature()
        {
            var featureEnabled = await _featureToggleService.IsAuracastEnabled();
            return featureEnabled && _auracastManager.IsSupported();
        }
        // FromAsync runs GetFeature again for each subscriber and emits one value before
        // completing. An exception from the toggle service arrives as OnError.
        return Observable.FromAsync(GetFeature);
    }

    protected override void StartItemTracking()
    {
        _auracastManager.AuracastStateStream.Subscribe(state =>
        {
            // Any active phase on either side counts as selected: connected, connecting,
            // reconnecting or paused.
            IsSelected = state.IsAuracastConnectedOnAnySide() || state.IsAuracastConnectingOnAnySide() || state.IsAuracastReconnectingOnAnySide() || state.IsAuracastPausedOnAnySide();
        });
    }

    protected override Task ExecuteItemAction() => HandleOnAuracastPressedAsync();

    /// <summary>
    /// IsSelected is read at press time, so the choice follows the last state received from the
    /// stream.
    /// </summary>
    private Task HandleOnAuracastPressedAsync() =>
        IsSelected ? _remoteControlEntryFlow.OpenAuracastControlsAsync() : _remoteControlEntryFlow.StartAuracastFlowAsync();
}
