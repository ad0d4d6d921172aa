namespace Galmeria.Phoenix.Application.BusinessTierFacade
{
    /// <summary>
    /// Wrapper for globalization functionalities, which are not part of CLR. 
    /// </summary>
    public interface IGlobalizationSupport
    {
        /// <summary>
        /// Gets the current system region.
        /// Note: In .NET Core this exists so that we don't have to depend on .NET CLR for getting current region.
        /// </summary>
        /// <returns>Current system region.</returns>
        string GetSystemRegion();
    }
}
