/*
 * Contract that takes an array of streaming equaliser band gain values.
 */
namespace Syrora.OneApp.Module.RemoteControl.Core.Equaliser.Streaming;

public interface IStreamingBandGainsSetter
{
    void SetValue(int[] bands);
}
