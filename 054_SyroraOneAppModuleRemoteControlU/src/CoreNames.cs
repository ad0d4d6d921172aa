// The module's UI names some core types by the names they had in the core before it settled on its own:
// these are the same types, under the names the core (053) declares.
global using EqualiserOptionViewModel = Syrora.OneApp.Module.RemoteControl.Core.Equalizer.EqualizerOptionViewModel;
global using MicEqualiserViewModel = Syrora.OneApp.Module.RemoteControl.Core.Equalizer.Microphone.MicEqualizerViewModel;
global using MicEqualiserInstructionViewModel = Syrora.OneApp.Module.RemoteControl.Core.Equalizer.Microphone.MicEqualizerInstructionViewModel;
global using StreamingEqualiserViewModel = Syrora.OneApp.Module.RemoteControl.Core.Equalizer.Streaming.StreamingEqualizerViewModel;
global using StreamingEqualiserInstructionViewModel = Syrora.OneApp.Module.RemoteControl.Core.Equalizer.Streaming.StreamingEqualizerInstructionViewModel;
global using VolumeBindable = Syrora.OneApp.Module.RemoteControl.Core.Volume.VolumeDataModel;
global using VolumeControlState = Syrora.OneApp.Module.RemoteControl.Core.Volume.VolumeControlState;
global using EqualiserType = Syrora.OneApp.Module.RemoteControl.Core.Equalizer.EqualizerType;
