namespace Syrora.SoundStudio.Registration
{
    /// <summary>
    /// Who disposes a registered component.
    /// </summary>
    public enum Ownership
    {
        /// <summary>The container (lifetime scope) disposes the component.</summary>
        Internal,

        /// <summary>The component is disposed by whoever uses it, never by the container.</summary>
        External
    }
}
