/*
 * Tracks the tinnitus modulation of the connected hearing instruments and publishes it as a
 * replayed stream. The constructor merges two sources: modulation change events from the
 * instrument event notifier, and events that this class pushes into a private subject. Refresh
 * reads the current value through the command executor and pushes it into that subject.
 * SetModulationAsync sends a new value, and for serial-protocol instruments it also pushes that
 * value into the subject itself. CurrentModulation is set as a side effect of the stream, so it
 * stays at its default until something subscribes to ModulationStream.
 */
using System;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Tinnitus;
using Syrora.OneApp.Lib.Hal.Session.Contracts;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState.HiStatus;
using Syrora.OneApp.Lib.Hal.Wrapper.Command;
using Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Infrastructure;
using Syrora.OneApp.Lib.InternalFramework;
using Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument.HiGroup;
using Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument;

namespace Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Tinnitus;

public sealed class TinnitusModulationManager : ITinnitusModulationManager, IRefreshTinnitusModulationManager
{
    /// <summary>
    /// Fallback for when the read command returns no data. Both sides hold a DefaultModulation, so
    /// the chain in GetModulationAsync always ends with a value.
    /// </summary>
    private static readonly HiData<TinnitusModulation> DefaultHiData = new(new DefaultModulation(), new DefaultModulation());
    private readonly IHiCommandExecutor   _commandExecutor;
    private readonly ISessionStateTracker _sessionStateTracker;
    private readonly IUtlSupportController _utlSupportController;
    private readonly IAppLogger<TinnitusModulationManager> _logger;
    /// <summary>
    /// Local event source fed by GetModulationAsync and TriggerCurrentModulation; it is merged with
    /// the notifier events so both kinds reach subscribers the same way.
    /// </summary>
    private readonly ISubject<TinnitusModulationChangeEvent> _modulationChangedSubject = new Subject<TinnitusModulationChangeEvent>();

    public TinnitusModulationManager(
        IHiEventNotifier eventNotifier,
        IHiCommandExecutor commandExecutor,
        ISessionStateTracker sessionStateTracker,
        IUtlSupportController utlSupportController,
        IAppLogger<TinnitusModulationManager> logger)
    {
        _commandExecutor      = commandExecutor;
        _sessionStateTracker  = sessionStateTracker;
        _utlSupportController = utlSupportController;
        _logger               = logger;
        // DistinctUntilChanged drops a value equal to the one before it. Replay(1) with
        // AutoConnect connects on the first subscriber and gives each later subscriber the last
        // value. Events emitted before that first subscription are never seen and do not update
        // CurrentModulation.
        ModulationStream = Observable.Merge(eventNotifier.OfType<TinnitusModulationChangeEvent>(), _modulationChangedSubject)
                                     .Select(modulationEvent => new TinnitusModulation(modulationEvent.IsChangeable, modulationEvent.Modulation))
                                     .DistinctUntilChanged()
                                     .Do(modulation => CurrentModulation = modulation)
                                     .Do(modulation => _logger.Debug("Tinnitus modulation changed to: {modulation}", modulation))
                                     .Replay(1)
                                     .AutoConnect();
    }
    
    public TinnitusModulation CurrentModulation { get; private set; } = new DefaultModulation();
    
    public IObservable<TinnitusModulation> ModulationStream { get; }
    
    public async Task<bool> SetModulationAsync(TinnitusModulationType modulation)
    {
        _logger.Debug("Setting TinnitusModulation value: {modulation}", modulation);
        // A null result counts as failure, and so does any result type other than Success.
        CommandResult<Unit>? setModulationResult = await _commandExecutor.ExecuteAsync<ISetTinnitusModulationCommand, TinnitusModulationType>(modulation);
        var didSetModulation = setModulationResult?.ResultType == ResultType.Success;
        // For serial-protocol instruments, the new value is pushed into the stream locally right
        // after a successful set.
        if (didSetModulation && _sessionStateTracker.CurrentState.SelectedHearingInstruments.GetHearingAidProtocol() == HearingAidProtocol.Serial)
        {
            TriggerCurrentModulation(modulation);
        }

        return didSetModulation;
    }

    public async Task Refresh()
    {
        await GetModulationAsync();
    }

    public bool IsTurningModulationOffSupported()
    {
        // True for serial-protocol instruments; otherwise true only when the UTL tinnitus service
        // reports support for version 1.2.
        return _sessionStateTracker.CurrentState.SelectedHearingInstruments.GetHearingAidProtocol() == HearingAidProtocol.Serial ||
               _utlSupportController.ServiceSupported("tinnitus", new Version(1, 2));
    }
    
    private async Task GetModulationAsync()
    {
        CommandResult<HiData<TinnitusModulation>> getModulationResult = await _commandExecutor.ExecuteAsync<IGetTinnitusModulationCommand, Unit, HiData<TinnitusModulation>>(Unit.Default);
        HiData<TinnitusModulation> modulation = getModulationResult.Result ?? DefaultHiData;
        // Left takes precedence over right, and if both are null the default modulation is
        // published. The event carries Side.Unknown because it stands for both instruments.
        var mod = modulation.Left ?? modulation.Right ?? new DefaultModulation();
        _modulationChangedSubject.OnNext(new TinnitusModulationChangeEvent(Side.Unknown, mod.ModulationType, mod.IsChangeable));
    }

    private void TriggerCurrentModulation(TinnitusModulationType modulation)
    {
        // Pushes one event per activated side: two events when both sides are activated, none when
        // neither is. IsChangeable is false only for MaskWithReducedEffect, which matches how the
        // read command treats that type.
        if (_sessionStateTracker.CurrentState.LeftConnectionStatus.Is<ActivatedStatus>())
        {
            _modulationChangedSubject.OnNext(new TinnitusModulationChangeEvent(Side.Left, modulation, modulation != TinnitusModulationType.MaskWithReducedEffect));
        }
        if (_sessionStateTracker.CurrentState.RightConnectionStatus.Is<ActivatedStatus>())
        {
            _modulationChangedSubject.OnNext(new TinnitusModulationChangeEvent(Side.Right, modulation, modulation != TinnitusModulationType.MaskWithReducedEffect));
        }
    }
}
