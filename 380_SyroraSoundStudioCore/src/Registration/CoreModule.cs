namespace Syrora.SoundStudio.Registration
{
    /// <summary>
    /// Registers the components of the core assembly.
    /// </summary>
    public sealed class CoreModule : AutoRegisteringModule
    {
    }
}
