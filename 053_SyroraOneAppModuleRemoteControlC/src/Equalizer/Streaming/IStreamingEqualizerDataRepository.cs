using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Equalizer;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Program;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Streaming;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Streaming.State;
using StreamingState = Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Streaming.StreamingState;

namespace Syrora.OneApp.Module.RemoteControl.Core.Equalizer.Streaming
{
    /// <summary>
    /// Stores and loads equalizer band gains per streaming state and program.
    /// </summary>
    public interface IStreamingEqualizerDataRepository
    {
        /// <summary>
        /// The streaming state may be null when it is stored.
        /// </summary>
        Task StoreEqualizerDataAsync(BandGains bandGains, StreamingState? streamingState, ProgramCategory programCategory);

        /// <summary>
        /// Loading needs the full program and the streaming state a save was made under.
        /// </summary>
        Task<BandGains> RetrieveEqualizerDataAsync(HearingAidProgram program, StreamingState? streamingState);
    }
}
