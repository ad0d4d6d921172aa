namespace Galmeria.Phoenix.Application.ApplicationCore
{
    /// <summary>
    /// Interface for providing confirmation about if the latest audiogram should be used.
    /// </summary>
    public interface IAudiogramConfirmationService
    {
        /// <summary>
        /// Confirm that the latest audiogram should be used.
        /// </summary>
        /// <returns><c>true</c> if the latest audiogram should be used, otherwise <c>false</c>.</returns>
        bool ConfirmUseLatestAudiogram();
    }
}
