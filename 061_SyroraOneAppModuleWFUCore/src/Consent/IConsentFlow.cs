using System.Threading.Tasks;

namespace Syrora.OneApp.Module.WFU.Core.Consent
{
    /// <summary>
    /// Represents the navigational flow of
    /// the Consent feature.
    /// </summary>
    public interface IConsentFlow
    {
        /// <summary>
        /// Starts the consent flow.
        /// </summary>
        /// <param name="consentHandlers">Handlers from the consumer module</param>
        Task StartAsync(ConsentHandlers consentHandlers, bool openFromWfu = false);

        /// <summary>
        /// Show the bottom sheet.
        /// </summary>
        Task ShowConfirmBottomSheetAsync();

        /// <summary>
        /// Goes back to previous page
        /// </summary>
        Task GoBackAsync();

        /// <summary>
        /// Closes the flow and invokes the actions from the consumer module depending on the consent decision
        /// </summary>
        Task CloseAsync(ConsentDecision consentDecision);
    }

    /// <summary>
    /// None means the user left without deciding and maps to the OnGoBack handler.
    /// </summary>
    public enum ConsentDecision
    {
        /// <summary>
        /// Each value maps to one handler in ConsentFlow.CloseAsync.
        /// </summary>
        Granted, NotGranted, None
    }
}
