namespace Syrora.MpHal.MediumService
{
    /// <summary>
    ///     Implemented by the client using the medium service
    /// </summary>
    public interface IMediumUpgradeCallbackHandler
    {
        /// <summary>
        ///     Called when an error happens on the medium that can't be recovered from.
        /// </summary>
        /// <param name="errorId">See <see cref="ErrorId"/></param>
        /// <param name="message">Error message</param>
        /// <remarks>When additional context is required, the medium should pass all required info in the message.</remarks>
        void UpgradeError(string errorId, string message);

        /// <summary>
        ///     Called when the status of the medium upgrade has changed.
        /// </summary>
        /// <param name="status">Determine what upgrade status was changed to</param>
        /// <param name="progress">Should be .NET-style 0-100</param>
        void UpgradeStatusChanged(UpgradeStatus status, int progress);
    }
}
