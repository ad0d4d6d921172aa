namespace Galmeria.Phoenix.CommonUI
{
    /// <summary>
    /// Used to toggle Hearing Care and Remote Support rules for suppressing control factory cleanup,
    /// because these rules may be set asynchronously.
    /// </summary>
    internal class SuppressControlFactoryCleanupEvent : PhoenixEvent<SuppressControlFactoryCleanupEvent>
    {
        /// <summary>
        /// Scope of the rule being toggled.
        /// </summary>
        public string ScopeId { get; set; }

        /// <summary>
        /// True to suppress cleanup, false to allow it again.
        /// </summary>
        public bool SuppressCleanup { get; set; }
    }
}
