namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade
{
    /// <summary>
    /// Dependency Injection tags.
    /// </summary>
    /// <remarks>
    /// <para>Used for services that need Unity (service wrapper) injected into their constructors</para>
    /// <para>See example usage in <see cref="Unity.Attributes.DependencyAttribute"/></para>
    /// </remarks>
    public static class DITags
    {
        /// <summary>
        /// Tag used for dependency injected services that need the "ServiceWrapper" constructor parameter injected with the facade.
        /// </summary>
        public const string ServiceWrapperTag = "ServiceWrapper";
    }
}
