namespace Galmeria.Phoenix.Application.ApplicationCore
{
    /// <summary>
    /// Interface to preload interactivity manager with used CCS capabilities at startup.
    /// </summary>
    public interface ICCSCapabilitiesPreloader
    {
        /// <summary>
        /// Preload interactivity manager with ccs capabilities which are used by fitting views.
        /// </summary>
        void PreloadCCSCapabilities();
    }
}
