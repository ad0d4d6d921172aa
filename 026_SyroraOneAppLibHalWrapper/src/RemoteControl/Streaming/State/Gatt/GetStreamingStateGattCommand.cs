/*
 * Reads the current streaming state of each activated hearing instrument through the legacy
 * remote-control manager and returns it as a left/right pair. ExecuteAsync hands GetInstrumentData
 * to the session state as a per-instrument callback and then splits the results by side. The
 * extension method converts the GATT enum into the contract enum that callers use.
 */
namespace Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Streaming.State.Gatt;

using System;
using System.Linq;
using System.Reactive;
using System.Threading;
using System.Threading.Tasks;
using Syrora.MpHal.LegacyRemoteControlManager;
using Syrora.OneApp.Lib.Hal.Session.Contracts;
using Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;
using Syrora.OneApp.Lib.Hal.Wrapper.Command;
using Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Activation.Callbacks.Dto;
using Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Infrastructure;
using Syrora.OneApp.Lib.InternalFramework;

public static class Extensions
{
    /// <summary>
    /// Each GattStreamingState without its own arm becomes Other, including a numeric value that
    /// has no defined name.
    /// </summary>
    public static Hal.RemoteControl.Contracts.Streaming.StreamingState MapToStreamingState(this GattStreamingState state)
    {
        return state switch
        {
            GattStreamingState.ObleSearching => Hal.RemoteControl.Contracts.Streaming.StreamingState.ObleSearching,
            GattStreamingState.ObleStreaming => Hal.RemoteControl.Contracts.Streaming.StreamingState.ObleStreaming,
            GattStreamingState.AbleStreaming => Hal.RemoteControl.Contracts.Streaming.StreamingState.AbleStreaming,
            GattStreamingState.AshaStreaming => Hal.RemoteControl.Contracts.Streaming.StreamingState.AshaStreaming,
            GattStreamingState.Idle => Hal.RemoteControl.Contracts.Streaming.StreamingState.Idle,
            _ => Hal.RemoteControl.Contracts.Streaming.StreamingState.Other
        };
    }
}

public sealed class GetStreamingStateGattCommand(ILegacyRemoteControlManager legacyRemoteControlManager)
    : IGetStreamingStateCommand
{
    public CommandPriority Priority => CommandPriority.Standard;

    public async Task<HiData<HalStreamingState>> ExecuteAsync(ISessionState currentSessionState, Unit parameter, CancellationToken token)
    {
        var result = await currentSessionState.ExecuteParallelOnActivatedAsync<(Side, HalStreamingState)>(this.GetInstrumentData);

        // SingleOrDefault throws if two results carry the same side. If no result has this side,
        // the default tuple's Item2 is null, so that side's entry is null.
        var leftResult = result.SingleOrDefault(tuple => tuple.Item1 == Side.Left).Item2;
        var rightResult = result.SingleOrDefault(tuple => tuple.Item1 == Side.Right).Item2;

        return new HiData<HalStreamingState>(leftResult, rightResult);
    }

    private async Task<(Side Side, HalStreamingState State)> GetInstrumentData(string sessionId, IHearingInstrument hi)
    {
        var info = await legacyRemoteControlManager.GetStreamingStateAsync(sessionId, hi.Port);
        // The manager's value is converted by name: its ToString text is parsed as
        // GattStreamingState. A name that GattStreamingState lacks fails the parse and falls
        // through to Other.
        if (Enum.TryParse(info.StreamingState.ToString(), out GattStreamingState state))
        {
            return (hi.Side, new HalStreamingState(hi.Port, state.MapToStreamingState()));
        }

        return (hi.Side, new HalStreamingState(hi.Port, Hal.RemoteControl.Contracts.Streaming.StreamingState.Other));
    }
}
