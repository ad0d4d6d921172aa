/*
 * Contract exposing a readable and writable flag for audiological verification mode.
 */
namespace Syrora.SoundStudio.Logic.Contracts
{
    public interface IAudiologicalVerificationModeManager
    {
        bool AudiologicalVerificationModeEnabled { get; set; }
    }
}
