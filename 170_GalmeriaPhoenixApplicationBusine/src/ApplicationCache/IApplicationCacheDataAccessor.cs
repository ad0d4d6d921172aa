namespace Galmeria.Phoenix.Application.BusinessTierFacade.ApplicationCache
{
    /// <summary>
    /// Sessions are keyed by their id. The overload with sides matches side names as text, so sides
    /// sharing a name are cleared together.
    /// </summary>
    internal interface IApplicationCacheDataAccessor
    {
        /// <summary>
        /// Invalidates all data
        /// </summary>
        void Invalidate(string fittingSessionId);

        /// <summary>
        /// Invalidates session cached data based
        /// </summary>
        /// <remarks>
        /// If side is a single side, we clear data based on the existence of this side by name.
        /// Note: that some sides share the same name.
        /// </remarks>
        void Invalidate(string fittingSessionId, StrictSide[] sides);
    }
}
