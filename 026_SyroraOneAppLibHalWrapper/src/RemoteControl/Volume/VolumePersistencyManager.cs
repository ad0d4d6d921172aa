/*
 * Keeps an on/off volume persistency state and publishes it as a stream that replays its latest
 * value. Refresh reads the state through the command executor, and SetVolumePersistenceAsync
 * writes it. Both push into the same subject, whose pipeline first stores the value in
 * PersistencyEnabled and logs it, and only then hands it to subscribers. As a result, the property
 * and the stream change together.
 */
using System;
using System.Reactive;
using System.Reactive.Subjects;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Threading;
using System.Threading.Tasks;
using Syrora.OneApp.Lib.Hal.Session.Contracts;
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Syrora.OneApp.Lib.Hal.Wrapper.Command;
using Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Infrastructure;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Volume;

namespace Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Volume;

public sealed class VolumePersistencyManager : IVolumePersistencyManager, IRefreshVolumePersistencyManager
{
    private readonly ISubject<bool> _persistencyChangeTrigger = new Subject<bool>();
    private readonly IHiCommandExecutor _commandExecutor;
    private readonly IUtlSupportController _utlSupportController;
    private readonly IAppLogger<VolumePersistencyManager> _appLogger;

    /// <summary>
    ///  Succeeding when executing commands after reconnect. PersistencyStream are replayed in case of reconnect
    /// </summary>
    public IObservable<bool> PersistencyStream { get; }

    public bool PersistencyEnabled { get; private set; }


    private static readonly Version MinimumExpectedVersion = new Version(1, 2);

    public VolumePersistencyManager(IHiCommandExecutor commandExecutor, IUtlSupportController utlSupportController,
        IAppLogger<VolumePersistencyManager> appLogger)
    {
        _commandExecutor = commandExecutor;
        _utlSupportController = utlSupportController;
        _appLogger = appLogger;
        // Replay(1).AutoConnect(0) connects at construction. Each OnNext therefore updates
        // PersistencyEnabled even with no subscriber, and a late subscriber gets the last value at
        // once.
        PersistencyStream = _persistencyChangeTrigger.Do(state => PersistencyEnabled = state).Do(state =>
        {
            _appLogger.Debug("Persistency Enabled: {PersistencyEnabled}", PersistencyEnabled);
        }).Replay(bufferSize: 1).AutoConnect(0);
    }

    public async Task Refresh()
    {
        var result = await _commandExecutor.ExecuteAsync<IGetVolumePersistencyCommand, Unit, HiData<bool?>>(Unit.Default);
        _appLogger.Debug("Reading PVC state from HAs, result: {ResultType} left status: {LeftStatus} right status: {RightStatus}",
            result.ResultType, result.Result?.Left, result.Result?.Right);

        // Any result type other than Success leaves the state unchanged.
        switch (result.ResultType)
        {
            case ResultType.Success:
                {
                    // A success with a null payload pushes nothing, so the previous state stays.
                    if (result.Result is { } hiData)
                    {
                        // Enabled if either side reports true. For example, Left=null and
                        // Right=true gives true; both null or false gives false.
                        _persistencyChangeTrigger.OnNext(hiData.Left == true || hiData.Right == true);
                    }
                }
                break;
        }
    }

    public async Task<bool> SetVolumePersistenceAsync(bool isEnabled, CancellationToken token)
    {
        var result = await _commandExecutor.ExecuteAsync<ISetVolumePersistencyCommand, bool>(isEnabled, token);
        var isSuccess = result.ResultType == ResultType.Success;
        // On failure nothing is pushed, so the stream and property keep their old value and the
        // caller gets false.
        if (isSuccess)
        {
            _persistencyChangeTrigger.OnNext(isEnabled);
        }

        return isSuccess;
    }

    public bool IsHiPersistenceAvailable() => _utlSupportController.ServiceSupported("volume_control", MinimumExpectedVersion);
}
