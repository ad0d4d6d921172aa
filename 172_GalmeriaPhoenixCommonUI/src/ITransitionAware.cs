namespace Galmeria.Phoenix.CommonUI
{
    /// <summary>
    /// Defines contract for views that care to close themselves when a new view should be activated on their host.
    /// </summary>
    public interface ITransitionAware
    {
        /// <summary>
        /// Indicates that active view in a view host should close when a new view is to be activated.
        /// It is the responsibility of the caller to only call this method if there is an active view in the calling region.
        /// </summary>
        /// <param name="viewName">The view that is to be activated on the same view host as the calling site.</param>
        /// <param name="targetRegion">The target region where the new view will be activated</param>
        /// <param name="isPopupView">Parameter to check if this is popup view or not</param>
        bool ShouldICloseBeforeOpeningNewView(string viewName, string targetRegion, bool isPopupView);
    }
}
