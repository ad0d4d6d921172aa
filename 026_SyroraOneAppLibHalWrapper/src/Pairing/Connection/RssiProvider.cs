/*
 * Reads the signal strength by running IGetRssiCommand through the command executor with no input
 * and no cancellation.
 */
using System.Reactive;
using Syrora.OneApp.Lib.Hal.Pairing.Contracts;
using Syrora.OneApp.Lib.Hal.Session.Contracts;
using Syrora.OneApp.Lib.Hal.Wrapper.Command;

namespace Syrora.OneApp.Lib.Hal.Wrapper.Pairing.Connection;

public sealed class RssiProvider : IRssiProvider
{
    private readonly Command.IHiCommandExecutor _commandExecutor;

    public RssiProvider(
        Command.IHiCommandExecutor hiCommandExecutor)
    {
        _commandExecutor = hiCommandExecutor;
    }

    public async Task<HiData<int?>> GetRssiAsync()
    {
        var result = await _commandExecutor.ExecuteAsync<Infrastructure.Commands.IGetRssiCommand, Unit, HiData<int?>>
        (
            Unit.Default,
            CancellationToken.None
        );

        // When the executor result carries no value, the caller gets a HiData with both fields
        // null instead of an error.
        return result.GetResultOrDefault(new HiData<int?>(null, null));
    }
}
