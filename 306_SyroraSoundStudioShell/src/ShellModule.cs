using Syrora.SoundStudio.Registration;

namespace Syrora.SoundStudio.Shell
{
    /// <summary>
    /// Registers the components of the shell (ApplicationState, CommandLineHandler).
    /// </summary>
    public sealed class ShellModule : AutoRegisteringModule
    {
    }
}
