/*
 * Shows pairing instructions and, while the screen is shown, reacts each time the app comes back
 * to the foreground. On each return it reads the bonded-instruments state, stores whether anything
 * is paired in the shared routing context, and then either moves to the next step or shows the
 * troubleshooting button. The foreground subscription exists only between OnNavigatedTo and
 * BeforeNavigatedFrom, so the two calls come as a pair.
 */
using System;
using System.Reactive.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Syrora.OneApp.Lib.MobileDevice.Contracts.Bluetooth.BluetoothConnectedDevices;
using Syrora.OneApp.Lib.UI.Core.Navigation;
using Syrora.OneApp.Lib.UI.Core.Services;
using Syrora.OneApp.Lib.UI.Core.ViewModels;
using Syrora.OneApp.Module.PairingFlow.Core.Flow.Context;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace Syrora.OneApp.Module.PairingFlow.Core.Flow.IosFlow;

public sealed class PairingInstructionsViewModel : ReactiveObject, INavigationAware, IContainBackButton
{
    private readonly IRoutingStrategy _routingStrategy;
    private readonly IHearingInstrumentsStateTracker _hearingInstrumentsStateTracker;
    private readonly IAppLifetimeEventsSource _appLifetimeEventsSource;

    /// <summary>
    /// Set only while the screen is shown; null before OnNavigatedTo and after BeforeNavigatedFrom.
    /// </summary>
    private IDisposable? _subscription;

    public PairingInstructionsViewModel(
        IRoutingStrategy routingStrategy,
        IHearingInstrumentsStateTracker hearingInstrumentsStateTracker,
        IAppLifetimeEventsSource appLifetimeEventsSource)
    {
        _routingStrategy = routingStrategy;
        _hearingInstrumentsStateTracker = hearingInstrumentsStateTracker;
        _appLifetimeEventsSource = appLifetimeEventsSource;

        GoBackCommand = ReactiveCommand.CreateFromTask(routingStrategy.GoBackToAsync);
        GoToTroubleshootingCommand = ReactiveCommand.CreateFromTask(routingStrategy.GoNextAsync);
    }

    public ICommand GoBackCommand { get; }

    public ICommand GoToTroubleshootingCommand { get; }

    [Reactive]
    public bool IsTroubleshootingButtonVisible { get; private set; }

    public void OnNavigatedTo()
    {
        // Subscribe with no handlers is what starts the pipeline; the work per foreground event is
        // the DoAsync step.
        _subscription = _appLifetimeEventsSource
            .WhenEnterForeground()
            .DoAsync(_ => OnSentToForeground())
            .Subscribe();
    }

    public void BeforeNavigatedFrom()
    {
        _subscription?.Dispose();
        // Nulling after disposing makes a repeated BeforeNavigatedFrom a no-op.
        _subscription = null;
    }

    private Task OnSentToForeground()
    {
        if (IsAnyDevicePaired())
        {
            return _routingStrategy.GoNextAsync();
        }

        // Nothing here sets the button back to false, so once shown it stays visible for this
        // instance.
        IsTroubleshootingButtonVisible = true;
        return Task.CompletedTask;
    }

    private bool IsAnyDevicePaired()
    {
        var context = _routingStrategy.Context;
        var isHearingInstrumentPaired = _hearingInstrumentsStateTracker.PairingState != BondedHearingInstruments.None;
        // The assignment both updates the shared context flag and returns the value, so the
        // context matches the latest check; for example, a PairingState of None stores false and
        // leads to the troubleshooting button.
        return context.IsHearingInstrumentPaired = isHearingInstrumentPaired;
    }
}
