/*
 * Reads each activated hearing instrument's streaming state through the "hi_state" UTL service and
 * returns it as a left/right pair. ExecuteAsync passes the service name and DispatchData to the
 * session state. DispatchData picks the operation key and output key from whichever service
 * version it receives. GetInstrumentData then builds, runs and reads a single-operation package on
 * that instrument's port. The raw output string is parsed into UtlStreamingState and folded by the
 * extension method into the coarser contract enum.
 */
namespace Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Streaming.State.Utl;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Threading;
using System.Threading.Tasks;
using Syrora.MpHal.MfDServiceManager;
using Syrora.OneApp.Lib.Hal.Session.Contracts;
using Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;
using Syrora.OneApp.Lib.Hal.Session.Contracts.UtlServices;
using Syrora.OneApp.Lib.Hal.Wrapper.Command;
using Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Activation.Callbacks.Dto;
using Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Infrastructure;
using Syrora.OneApp.Lib.InternalFramework;

public sealed class GetStreamingStateUtlCommand(IMfDServiceManager serviceManager)
    : IGetStreamingStateCommand
{
    public CommandPriority Priority => CommandPriority.Standard;

    public bool CanBeBundled => true;

    public async Task<HiData<HalStreamingState>> ExecuteAsync(ISessionState currentSessionState, Unit parameter, CancellationToken token)
    {
        var result = await currentSessionState.ExecuteParallelOnActivatedUtlAsync<(Side, HalStreamingState)>(
            "hi_state",
            DispatchData);

        // SingleOrDefault throws if two results share a side. That side's state is null if the
        // side is missing, or if DispatchData did not recognise the instrument's service version.
        var leftResult = result.SingleOrDefault(tuple => tuple.Item1 == Side.Left).Item2;
        var rightResult = result.SingleOrDefault(tuple => tuple.Item1 == Side.Right).Item2;

        return new HiData<HalStreamingState>(leftResult, rightResult);
    }

    private async Task<(Side Side, HalStreamingState State)> DispatchData(string sessionId, IHearingInstrument hi, UtlService service)
    {
        // Only V1V0 and V2V0 are handled, and both supply the same pair: GetStreamingType is the
        // operation and Audiotype is the output entry to read. Any other service object yields a
        // null state rather than Other.
        return service switch
        {
            HiStateServiceV1V0 v1 => await this.GetInstrumentData(sessionId, hi, v1.GetStreamingType, v1.Audiotype),
            HiStateServiceV2V0 v2 => await this.GetInstrumentData(sessionId, hi, v2.GetStreamingType, v2.Audiotype),
            _ => (hi.Side, null)
        };
    }

    private async Task<(Side Side, HalStreamingState State)> GetInstrumentData(string sessionId, IHearingInstrument hi, string operationKey, string parameterKey)
    {
        var operationDeclaration = serviceManager.GetOperationDeclaration(operationKey, sessionId, hi.Port);

        var streamingStateOperationPackage = serviceManager.CreateServiceOperationPackageBuilder(sessionId, hi.Port);
        // The operation takes no input arguments, hence the empty dictionary. The out handle to
        // the added operation is kept so that its Output can be read after the package runs.
        streamingStateOperationPackage.AddOperation(operationDeclaration, new Dictionary<string, object>(), out var streamingStateOperation);

        await serviceManager.ExecuteAsync(sessionId, hi.Port, streamingStateOperationPackage.Build());

        // Output is read only after ExecuteAsync has completed. A value that is not a string
        // becomes null through the as cast, TryParse fails on null, and the result is Other.
        var utlStreamingStateRaw = streamingStateOperation.Output[parameterKey] as string;
        // Parsing is by member name and is case-sensitive. For example, "ASHA_Device" parses and
        // maps to AshaStreaming, while "asha_device" fails and gives Other. A numeric string
        // parses even when no member has that value, and the switch's default then gives Other.
        if (Enum.TryParse(utlStreamingStateRaw, out UtlStreamingState state))
        {
            return (hi.Side, new HalStreamingState(hi.Port, state.MapToStreamingState()));
        }

        return (hi.Side, new HalStreamingState(hi.Port, Hal.RemoteControl.Contracts.Streaming.StreamingState.Other));
    }
}

public static class Extensions
{
    public static Hal.RemoteControl.Contracts.Streaming.StreamingState MapToStreamingState(this UtlStreamingState state)
    {
        // Fine-grained UTL source types fold into one contract state each. Oble_* values map to
        // ObleStreaming, ABLE one-way and two-way map to AbleStreaming, EBLE 1WAY/2WAY use cases
        // map to EbleStreaming, and EBLE_BIS use cases map to EbleBisStreaming. None means Idle,
        // searching is reported only for BIS, and any value without an arm becomes Other.
        return state switch
        {
            UtlStreamingState.Oble_Std_HI_MISC_DAI or
            UtlStreamingState.Oble_Std_HI_MISC_TELECOIL or
            UtlStreamingState.Oble_Std_HI_MISC_JACK or
            UtlStreamingState.Oble_Classic_BT_HFP_NB or
            UtlStreamingState.Oble_Classic_BT_HFP_WB or
            UtlStreamingState.Oble_Classic_BT_A2DP or
            UtlStreamingState.Oble_TV_Stereo or
            UtlStreamingState.Oble_TV_Mono or
            UtlStreamingState.Oble_TV_Surround or
            UtlStreamingState.Oble_MIC_Partner or
            UtlStreamingState.Oble_MIC_Table
            => Hal.RemoteControl.Contracts.Streaming.StreamingState.ObleStreaming,
            UtlStreamingState.ABLE_1WAY_Device or
            UtlStreamingState.ABLE_2WAY_Device
            => Hal.RemoteControl.Contracts.Streaming.StreamingState.AbleStreaming,
            UtlStreamingState.ASHA_Device => Hal.RemoteControl.Contracts.Streaming.StreamingState.AshaStreaming,
            UtlStreamingState.EBLE_Unspecified_1WAY or
            UtlStreamingState.EBLE_Unspecified_2WAY or
            UtlStreamingState.EBLE_Conversational_1WAY or
            UtlStreamingState.EBLE_Conversational_2WAY or
            UtlStreamingState.EBLE_Media_1WAY or
            UtlStreamingState.EBLE_Media_2WAY or
            UtlStreamingState.EBLE_Game_1WAY or
            UtlStreamingState.EBLE_Game_2WAY or
            UtlStreamingState.EBLE_Instructional_1WAY or
            UtlStreamingState.EBLE_Instructional_2WAY or
            UtlStreamingState.EBLE_Voice_Assistants_1WAY or
            UtlStreamingState.EBLE_Voice_Assistants_2WAY or
            UtlStreamingState.EBLE_Live_1WAY or
            UtlStreamingState.EBLE_Live_2WAY or
            UtlStreamingState.EBLE_Sound_Effects_1WAY or
            UtlStreamingState.EBLE_Sound_Effects_2WAY or
            UtlStreamingState.EBLE_Notifications_1WAY or
            UtlStreamingState.EBLE_Notifications_2WAY or
            UtlStreamingState.EBLE_Ringtone_1WAY or
            UtlStreamingState.EBLE_Ringtone_2WAY or
            UtlStreamingState.EBLE_Alerts_1WAY or
            UtlStreamingState.EBLE_ALerts_2WAY or
            UtlStreamingState.EBLE_Emergency_Alarm_1WAY or
            UtlStreamingState.EBLE_Emergency_Alarm_2WAY
            => Hal.RemoteControl.Contracts.Streaming.StreamingState.EbleStreaming,
            UtlStreamingState.EBLE_BIS_Unspecified or
            UtlStreamingState.EBLE_BIS_Conversational or
            UtlStreamingState.EBLE_BIS_Media or
            UtlStreamingState.EBLE_BIS_Game or
            UtlStreamingState.EBLE_BIS_Instructional or
            UtlStreamingState.EBLE_BIS_Voice_Assistants or
            UtlStreamingState.EBLE_BIS_Live or
            UtlStreamingState.EBLE_BIS_Sound_Effects or
            UtlStreamingState.EBLE_BIS_Notifications or
            UtlStreamingState.EBLE_BIS_Ringtone or
            UtlStreamingState.EBLE_BIS_Alerts or
            UtlStreamingState.EBLE_BIS_Emergency_Alarm
            => Hal.RemoteControl.Contracts.Streaming.StreamingState.EbleBisStreaming,
            UtlStreamingState.EBLE_BIS_Searching => Hal.RemoteControl.Contracts.Streaming.StreamingState.EbleBisSearching,
            UtlStreamingState.None => Hal.RemoteControl.Contracts.Streaming.StreamingState.Idle,
            _ => Hal.RemoteControl.Contracts.Streaming.StreamingState.Other
        };
    }
}
