/*
 * Fetches raw counter dumps by sending a parameterless counters-dump command through the command
 * executor, logging when the operation starts and ends.
 */
using System.Reactive;
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Counters;
using Syrora.OneApp.Lib.Hal.Wrapper.Command;
using Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Counters.Command;

namespace Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Counters;

public sealed class CountersManager : ICountersManager
{
    private readonly IHiCommandExecutor _commandExecutor;
    private readonly IAppLogger<CountersManager> _appLogger;

    public CountersManager(
        IHiCommandExecutor commandExecutor,
        IAppLogger<CountersManager> appLogger)
    {
        _commandExecutor = commandExecutor;
        _appLogger = appLogger;
    }

    public async Task<IEnumerable<RawCountersDump>> GetRawCounters()
    {
        _appLogger.LogOperationStarted(null, nameof(GetRawCounters));

        var result = await _commandExecutor
            .ExecuteAsync<IGetCountersDumpCommand, Unit, IEnumerable<RawCountersDump>>(Unit.Default);

        // The result type is logged before unwrapping, and an empty list is given to
        // GetResultOrDefault as its default value.
        _appLogger.LogOperationEnded($"GetRawCounters operation ended with result {result.ResultType}",
            nameof(GetRawCounters));

        return result.GetResultOrDefault(new List<RawCountersDump>());
    }
}
