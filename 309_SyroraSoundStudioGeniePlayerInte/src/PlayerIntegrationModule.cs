/*
 * Empty module; all of its behavior comes from AutoRegisteringModule.
 */
using Syrora.SoundStudio.Registration;

namespace Syrora.SoundStudio.Genie.PlayerIntegration
{
    public sealed class PlayerIntegrationModule : AutoRegisteringModule
    {
    }
}
