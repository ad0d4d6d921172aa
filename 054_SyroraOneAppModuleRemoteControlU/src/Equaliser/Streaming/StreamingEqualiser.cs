using Syrora.OneApp.Module.RemoteControl.UI.Equaliser.Microphone;

namespace Syrora.OneApp.Module.RemoteControl.UI.Equaliser.Streaming;

/// <summary>
/// The streaming equaliser sheet's band knobs: the microphone equaliser's three-band control, styled per equaliser type
/// (StreamingEqualiserStyles.xaml).
/// </summary>
public sealed class StreamingEqualiser : MicEqualiser
{
}
