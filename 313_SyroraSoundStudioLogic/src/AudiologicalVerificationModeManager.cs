/*
 * Holds one settable flag for audiological verification mode, marked as an internal singleton
 * component.
 */
using Syrora.SoundStudio.Logic.Contracts;
using Syrora.SoundStudio.Registration;

namespace Syrora.SoundStudio.Logic
{
    [Component(Lifecycle.Singleton, Ownership.Internal)]
    internal class AudiologicalVerificationModeManager : IAudiologicalVerificationModeManager
    {
        public bool AudiologicalVerificationModeEnabled { get; set; }
    }
}
