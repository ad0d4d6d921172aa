namespace Galmeria.Phoenix.CommonUI
{
    /// <summary>
    /// Represents a service that can request to the application to bring itself to front.
    /// </summary>
    public interface IBringApplicationToFront
    {
        /// <summary>
        /// Requests the application to bring itself to front.
        /// </summary>
        void RequestApplicationToForeground();
    }
}
