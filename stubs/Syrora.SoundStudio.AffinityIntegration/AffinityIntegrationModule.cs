// Stand-in for the Affinity host link: registers the manager above.
using Syrora.SoundStudio.Registration;

namespace Syrora.SoundStudio.AffinityIntegration
{
    public sealed class AffinityIntegrationModule : AutoRegisteringModule
    {
    }
}
