/*
 * Supplies AC and BC audiograms for standard hearing instruments and is exported as a singleton
 * matched by HearingDeviceType. Here an in-situ measurement replaces air conduction.
 */
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.AudiogramProcessingEngine;

[Export(typeof(IInSituAudiogramHandler), IsSingleton = true)]
public class DefaultInSituAudiogramHandler : IInSituAudiogramHandler
{
    public string HearingDeviceType => "HIPC.HearingDeviceType.HI";

    /// <summary>
    /// In-situ is used when the service allows it, otherwise the normal AC, otherwise an empty
    /// Audiogram.
    /// </summary>
    public Audiogram GetAC(AudiogramData audiogramData, AudiogramProcessingConfiguration config)
    {
        if (AudiogramProcessingEngineService.UseInSituAudiogram(audiogramData, config))
        {
            return audiogramData.InSituAudiogram!.Copy();
        }
        if (AudiogramProcessingEngineService.ACAudiogramExists(audiogramData.NormalAudiograms))
        {
            return audiogramData.NormalAudiograms!.ACAudiogram!.Copy();
        }
        return new Audiogram();
    }

    public Audiogram GetBC(AudiogramData audiogramData, AudiogramProcessingConfiguration config)
    {
        // BC is dropped whenever in-situ data is used, so the in-situ measurement is never paired
        // with a normal BC.
        if (AudiogramProcessingEngineService.UseInSituAudiogram(audiogramData, config) || !AudiogramProcessingEngineService.BCAudiogramExists(audiogramData.NormalAudiograms))
        {
            return new Audiogram();
        }
        return audiogramData.NormalAudiograms!.BCAudiogram!.Copy();
    }
}
