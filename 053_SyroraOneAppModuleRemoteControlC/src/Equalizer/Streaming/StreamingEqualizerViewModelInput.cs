/*
 * Carries the streaming state, program category and equalizer type that the streaming equalizer
 * view model receives as its navigation input.
 */
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Equalizer;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Program;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Streaming;

namespace Syrora.OneApp.Module.RemoteControl.Core.Equalizer.Streaming;

public sealed record StreamingEqualizerViewModelInput(
    StreamingState StreamingState, ProgramCategory ProgramCategory, EqualizerType EqualizerType);
