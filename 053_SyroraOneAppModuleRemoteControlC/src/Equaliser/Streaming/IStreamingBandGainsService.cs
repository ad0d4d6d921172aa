using System.Threading.Tasks;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Program;
using Syrora.OneApp.Module.RemoteControl.Core.Streaming;

namespace Syrora.OneApp.Module.RemoteControl.Core.Equaliser.Streaming;

public interface IStreamingBandGainsService
{
    /// <summary>
    /// Sends the stored streaming band gains of the program and streaming state to the instruments.
    /// </summary>
    Task RestoreStreamingBandGainsAsync(HearingAidProgram program, StreamingStateMergedModel streamingState);
}
