namespace Syrora.SoundStudio.Registration
{
    /// <summary>
    /// How long a registered component lives.
    /// </summary>
    public enum Lifecycle
    {
        /// <summary>A new instance for every dependency.</summary>
        Transient,

        /// <summary>One instance for the whole container.</summary>
        Singleton
    }
}
