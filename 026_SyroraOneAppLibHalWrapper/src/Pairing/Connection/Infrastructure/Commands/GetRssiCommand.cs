/*
 * Reads the signal strength of every hearing instrument in the session at the same time and
 * returns it as a left/right pair. ExecuteAsync runs GetRssiAsync once per instrument through the
 * session state. Each call queries the connection manager for that instrument's port, discards
 * readings outside the accepted range and tags the value with the instrument's side. ExecuteAsync
 * then picks out the left and right entries.
 */
using System.Reactive;
using Syrora.MpHal.HIConnectionManager;
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Syrora.OneApp.Lib.Hal.Session.Contracts;
using Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;
using Syrora.OneApp.Lib.Hal.Wrapper.Command;
using Syrora.OneApp.Lib.InternalFramework;

namespace Syrora.OneApp.Lib.Hal.Wrapper.Pairing.Connection.Infrastructure.Commands;

public sealed class GetRssiCommand : IGetRssiCommand
{
    private readonly IHIConnectionManager connectionManager;
    private readonly IAppLogger<GetRssiCommand> logger;

    public GetRssiCommand(IHIConnectionManager connectionManager, IAppLogger<GetRssiCommand> logger)
    {
        this.connectionManager = connectionManager;
        this.logger = logger;
    }

    public CommandPriority Priority => CommandPriority.Standard;

    public async Task<HiData<int?>> ExecuteAsync(ISessionState currentSessionState, Unit parameter,
        CancellationToken token)
    {
        (Side, int?)[] rssiResults =
            await currentSessionState.ExecuteParallelOnAllInstruments(async (sessionId, hi) =>
                await this.GetRssiAsync(sessionId, hi));

        int? left = rssiResults.Find(r => r.Item1 == Side.Left).Item2;
        int? right = rssiResults.Find(r => r.Item1 == Side.Right).Item2;

        return new HiData<int?>(left, right);
    }

    private async Task<(Side, int?)> GetRssiAsync(string sessionId, IHearingInstrument hi)
    {
        // The raw reading is a plain int, so out-of-range values can only be filtered after the
        // call returns.
        int resultRssi = await this.connectionManager.GetRssiAsync(sessionId, hi.Port);
        int? rssi = MakeNullIfOutOfRange(resultRssi);
        logger.Debug("Read RSSI for port {Port}: {resultRssi}", hi.Port, rssi);
        return (hi.Side, rssi);
    }

    /// <summary>
    /// Both bounds are inclusive: -65, -200 and 0 are kept, while -250 or 5 become null and so read
    /// as "no value" to callers.
    /// </summary>
    private static int? MakeNullIfOutOfRange(int rssi) => rssi is < -200 or > 0 ? null : rssi;
}
