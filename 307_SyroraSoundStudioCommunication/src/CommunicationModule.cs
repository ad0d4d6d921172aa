namespace Syrora.SoundStudio.Communication
{
    using Syrora.SoundStudio.Registration;

    /// <summary>
    /// Injection module for this project.
    /// </summary>
    public sealed class CommunicationModule : AutoRegisteringModule
    {
    }
}
