using System.Threading.Tasks;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Equalizer.Streaming;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Program;
using Syrora.OneApp.Module.RemoteControl.Core.Equalizer.Streaming;
using Syrora.OneApp.Module.RemoteControl.Core.Streaming;

namespace Syrora.OneApp.Module.RemoteControl.Core.Equaliser.Streaming;

/// <summary>
/// Sends the band gains the streaming equaliser stored for the program and streaming state (the left side's state,
/// else the right's, as the equaliser stores them) to the instruments; nothing is sent when none are stored.
/// </summary>
internal sealed class StreamingBandGainsService : IStreamingBandGainsService
{
    private readonly IStreamingEqualizerDataRepository _streamingEqualizerDataRepository;
    private readonly IStreamingEqualizerManager _streamingEqualizerManager;

    public StreamingBandGainsService(IStreamingEqualizerDataRepository streamingEqualizerDataRepository,
        IStreamingEqualizerManager streamingEqualizerManager)
    {
        _streamingEqualizerDataRepository = streamingEqualizerDataRepository;
        _streamingEqualizerManager = streamingEqualizerManager;
    }

    public async Task RestoreStreamingBandGainsAsync(HearingAidProgram program, StreamingStateMergedModel streamingState)
    {
        if (program == null)
        {
            return;
        }

        var bandGains = await _streamingEqualizerDataRepository.RetrieveEqualizerDataAsync(program, streamingState.Left ?? streamingState.Right);
        if (bandGains != null)
        {
            await _streamingEqualizerManager.SetBandsAsync(bandGains);
        }
    }
}
