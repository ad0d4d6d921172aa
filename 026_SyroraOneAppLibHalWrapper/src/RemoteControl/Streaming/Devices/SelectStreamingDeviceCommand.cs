/*
 * Reads the bonded streaming devices of each hearing instrument and returns them split into left
 * and right lists. GetInstrumentData runs per instrument and turns each connection manager entry
 * into a StreamingDevice with the mapped device type. The command then picks each side's list out
 * of the collected tuples.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Streaming.Devices;
using Syrora.OneApp.Lib.Hal.Session.Contracts;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;
using Syrora.OneApp.Lib.Hal.Wrapper.Command;
using Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Infrastructure;
using Syrora.OneApp.Lib.InternalFramework;
using Syrora.MpHal.HIConnectionManager;
using Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument;
using System.Reactive;
using System.Threading;
using System.Threading.Tasks;

namespace Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Streaming.Devices;

public sealed record SelectStreamingDeviceCommandParameter(int LeftHandle, int RightHandle, byte[] MacAddress);

public sealed class GetStreamingDevicesCommonCommand(IHIConnectionManager hiConnectionManager) : IGetStreamingDevicesCommand
{
    public CommandPriority Priority => CommandPriority.Standard;

    public async Task<HiData<IReadOnlyList<StreamingDevice>>> ExecuteAsync(ISessionState currentSessionState, Unit parameter, CancellationToken token)
    {
        var data = await currentSessionState.ExecuteParallelOnActivatedAsync(GetInstrumentData);

        // SingleOrDefault leaves a side null when no instrument reports it, and it throws if two
        // instruments report the same side.
        var left = data.SingleOrDefault(tuple => tuple.side == Side.Left).Item2;
        var right = data.SingleOrDefault(tuple => tuple.side == Side.Right).Item2;

        return new HiData<IReadOnlyList<StreamingDevice>>(left, right);
    }

    private async Task<(Side side, List<StreamingDevice>)> GetInstrumentData(string sessionId, IHearingInstrument hi)
    {
        var data = await hiConnectionManager.GetBondedStreamingDevicesAsync(sessionId, hi.Port);
        // A null reply gives a null list; otherwise devices are ordered by their MAC bytes decoded
        // as text with Encoding.Default, not by numeric value.
        List<StreamingDevice>? result = data?
            .Select(x => new StreamingDevice(hi.Side, x.MacAddress, x.BondedDeviceType.ToStreamingDeviceType(), x.DeviceHandle))
            .OrderBy(z => System.Text.Encoding.Default.GetString(z.MacAddress))
            .ToList();

        // The side is returned with the list so that ExecuteAsync can assign each result to left
        // or right.
        return new(hi.Side, result);
    }
}
