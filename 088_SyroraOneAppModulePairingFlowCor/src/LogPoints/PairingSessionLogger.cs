/*
 * Tracks a pairing analytics session id persisted in the repository. Start refreshes the stored
 * key time on every screen change. LogPairingSessionStarted then resumes the stored id when that
 * time is recent, or otherwise creates and stores a new one. Either way the id is announced
 * through the module notifier before the event is logged. Completion logs both sides' status and
 * removes the keys.
 */
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;
using Syrora.OneApp.Lib.InternalFramework.DateTime;
using Syrora.OneApp.Lib.LogPoints.Contracts.Features.Pairing;
using Syrora.OneApp.Lib.LogPoints.Contracts.ModuleIdentification;
using Syrora.OneApp.Lib.UI.Core.Navigation;
using Syrora.OneApp.Module.PairingFlow.Core.Flow.SharedFlow;

namespace Syrora.OneApp.Module.PairingFlow.Core.LogPoints;

using System;
using System.Threading.Tasks;
using System.Reactive.Linq;
using Syrora.OneApp.Lib.LogPoints.Contracts.Enums;

public class PairingSessionLogger : IPairingSessionLogger
{
    private readonly IPairingEventLogger _eventLogger;
    private readonly ISessionStateTracker _sessionStateTracker;
    private readonly IScreenChangeTracker _screenChangeTracker;
    private readonly IPairingFlowStoreableRepository _pairingFlowStoreableRepository;
    private readonly IModuleIdentifyChangeNotifier _moduleIdentifyChangeNotifier;
    private readonly IDateTimeProvider _dateTimeProvider;

    private IDisposable _subscription;

    private readonly string _featureKey = GodzillaModulesKey.PairingFlow.ToString();

    public PairingSessionLogger(
        IPairingEventLogger eventLogger,
        ISessionStateTracker sessionStateTracker,
        IScreenChangeTracker screenChangeTracker,
        IPairingFlowStoreableRepository pairingFlowStoreableRepository,
        IModuleIdentifyChangeNotifier moduleIdentifyChangeNotifier,
        IDateTimeProvider dateTimeProvider)
    {
        _eventLogger = eventLogger;
        _sessionStateTracker = sessionStateTracker;
        _screenChangeTracker = screenChangeTracker;
        _pairingFlowStoreableRepository = pairingFlowStoreableRepository;
        _moduleIdentifyChangeNotifier = moduleIdentifyChangeNotifier;
        _dateTimeProvider = dateTimeProvider;
    }

    public void Start()
    {
        // The ??= makes repeated Start calls keep one subscription. Stop clears it so that Start
        // can subscribe again.
        _subscription ??=
            _screenChangeTracker.DoAsync(async _ => { await _pairingFlowStoreableRepository.UpdateKeyDate(); })
                .Subscribe();
    }

    public void Stop()
    {
        _subscription?.Dispose();
        _subscription = null;
    }

    public async Task LogPairingSessionStarted()
    {
        var eventsGuid = await _pairingFlowStoreableRepository.GetKeyValue();
        if (eventsGuid != null)
        {
            var date = await _pairingFlowStoreableRepository.GetKeyDateValue();
            // The resume window is 300 seconds: a key time 250 seconds old resumes the stored id,
            // and one 301 seconds old falls through to a new session. A null stored id always
            // starts a new one.
            if ((_dateTimeProvider.GetCurrent() - date).TotalSeconds <= 300)
            {
                _moduleIdentifyChangeNotifier.NotifyModuleIdentifyChange(_featureKey, eventsGuid);
        _eventLogger.LogPairingSessionResumedEvent();
                return;
            }
        }

        // A fresh id is stored with AddNewKeys before it is announced, so later starts within the
        // window can resume it.
        eventsGuid = Guid.NewGuid().ToString();
        await _pairingFlowStoreableRepository.AddNewKeys(eventsGuid);
        _moduleIdentifyChangeNotifier.NotifyModuleIdentifyChange(_featureKey, eventsGuid);
        _eventLogger.LogPairingSessionStartedEvent();
    }

    public void LogPairingSessionCompleted()
    {
        // When no hearing instrument is selected, nothing is logged and the keys are kept.
        // Otherwise removing the keys ends the resumable session.
        if (_sessionStateTracker.CurrentState.SelectedHearingInstruments.HasAnyHi)
        {
            _eventLogger.LogPairingSessionCompletedEvent(_sessionStateTracker.CurrentState.GetLeftGodzillaConnectionStatus(), _sessionStateTracker.CurrentState.GetRightGodzillaConnectionStatus());
            _pairingFlowStoreableRepository.RemoveKeys();
        }
    }
}
