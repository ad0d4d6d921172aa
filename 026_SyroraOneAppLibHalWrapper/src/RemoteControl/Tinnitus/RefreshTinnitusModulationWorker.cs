/*
 * Requests a tinnitus modulation refresh when a change of selected program is not followed by a
 * modulation event. Start subscribes to the program stream, keeps only changes of the selected
 * program, stamps each change, waits for five quiet seconds and then pairs it with the latest
 * stamped modulation event. Stop disposes that subscription so that Start can build a new one.
 */
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Program;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Tinnitus;
using Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Infrastructure;

namespace Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Tinnitus;

public sealed class RefreshTinnitusModulationWorker : IRemoteControlWorker
{
    private readonly IProgramManager _programManager;
    private readonly IRefreshTinnitusModulationManager _refreshTinnitusModulationManager;
    private readonly ITinnitusModulationManager _tinnitusModulationManager;
    private readonly IAppLogger<RefreshTinnitusModulationWorker> _logger;
    private readonly IScheduler? _scheduler;

    private IDisposable? _subscription;

    private IScheduler PollingScheduler => _scheduler ?? TaskPoolScheduler.Default;

    public RefreshTinnitusModulationWorker(
        IProgramManager programManager,
        IRefreshTinnitusModulationManager refreshTinnitusModulationManager,
        ITinnitusModulationManager tinnitusModulationManager,
        IAppLogger<RefreshTinnitusModulationWorker> logger,
        IScheduler? scheduler = null)
    {
        _programManager = programManager;
        _refreshTinnitusModulationManager = refreshTinnitusModulationManager;
        _tinnitusModulationManager = tinnitusModulationManager;
        _logger = logger;
        _scheduler = scheduler;
    }

    public void Start()
    {
        // The stamp is taken before Throttle, so it records when the program changed, not when the
        // quiet period ended. CombineLatest emits nothing until both streams have produced a
        // value, and it checks again on every later modulation event. Example: the program changed
        // at 10 s and the last modulation came at 4 s, so at 15 s 10 > 4 and a refresh is
        // requested; a modulation at 12 s would have prevented it.
        _subscription = _programManager.ProgramStream
            .Select(p => p.Selected)
            .DistinctUntilChanged()
            .Timestamp()
            .Throttle(TimeSpan.FromSeconds(5), PollingScheduler)
            .CombineLatest(_tinnitusModulationManager.ModulationStream.Timestamp())
            .Do(values =>
            {
                if (values.First.Timestamp > values.Second.Timestamp)
                {
                    _logger.Debug("Tinnitus modulation event was not invoked");
                    _refreshTinnitusModulationManager.Refresh();
                }
            })
            .Subscribe();
    }

    public void Stop()
    {
        _subscription?.Dispose();
        _subscription = null;
    }
}
