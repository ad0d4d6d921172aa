/*
 * Names the three equalizer kinds: streaming, masker and surrounding.
 */
namespace Syrora.OneApp.Module.RemoteControl.Core.Equalizer
{
    public enum EqualizerType
    {
        Streaming,
        Masker,
        Surrounding
    }
}
