namespace Galmeria.Phoenix.CommonUI.Support
{
    /// <summary>
    /// UI support for <see cref="Client"/>.
    /// </summary>
    public interface IClientSupport
    {
        /// <summary>
        /// Checks if the client is under the 18 age limit for the currently active fitting session.
        /// </summary>
        /// <param name="fittingSessionId">Active fitting session id.</param>
        /// <returns>True if the client is under 18.</returns>
        bool IsClientUnder18(string fittingSessionId);
    }
}
