/*
 * Per-device-type strategy for choosing AC and BC audiograms; HearingDeviceType names the device
 * each implementation serves.
 */
using Galmeria.Phoenix.BusinessLogic;

namespace Galmeria.Phoenix.BusinessLogic.AudiogramProcessingEngine;

public interface IInSituAudiogramHandler
{
    string HearingDeviceType { get; }
    Audiogram GetAC(AudiogramData audiogramData, AudiogramProcessingConfiguration config);
    Audiogram GetBC(AudiogramData audiogramData, AudiogramProcessingConfiguration config);
}
