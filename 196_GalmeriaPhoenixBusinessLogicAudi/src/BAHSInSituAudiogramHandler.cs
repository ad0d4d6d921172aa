/*
 * Supplies the AC and BC audiograms for BAHS devices and is exported as a singleton
 * IInSituAudiogramHandler matched by HearingDeviceType. For this device type the in-situ
 * measurement can stand in for bone conduction, while air conduction always comes from the normal
 * audiograms.
 */
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.AudiogramProcessingEngine;

[Export(typeof(IInSituAudiogramHandler), IsSingleton = true)]
public class BAHSInSituAudiogramHandler : IInSituAudiogramHandler
{
    public string HearingDeviceType => "HIPC.HearingDeviceType.BAHS";

    /// <summary>
    /// Never uses the in-situ audiogram and returns an empty Audiogram when no normal AC exists.
    /// </summary>
    public Audiogram GetAC(AudiogramData audiogramData, AudiogramProcessingConfiguration config)
    {
        if (AudiogramProcessingEngineService.ACAudiogramExists(audiogramData.NormalAudiograms))
        {
            return audiogramData.NormalAudiograms!.ACAudiogram!.Copy();
        }
        return new Audiogram();
    }

    /// <summary>
    /// Prefers in-situ, then normal BC, then an empty Audiogram, and always returns a Copy() rather
    /// than the stored instance.
    /// </summary>
    public Audiogram GetBC(AudiogramData audiogramData, AudiogramProcessingConfiguration config)
    {
        if (AudiogramProcessingEngineService.UseInSituAudiogram(audiogramData, config))
        {
            return audiogramData.InSituAudiogram!.Copy();
        }
        if (AudiogramProcessingEngineService.BCAudiogramExists(audiogramData.NormalAudiograms))
        {
            return audiogramData.NormalAudiograms!.BCAudiogram!.Copy();
        }
        return new Audiogram();
    }
}
