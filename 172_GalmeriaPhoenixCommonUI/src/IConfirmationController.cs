using System;
using Galmeria.Phoenix.CommonUI.Core;

namespace Galmeria.Phoenix.CommonUI
{
    /// <summary>
    /// Shows and closes confirmations in named hosts; the token overload of CloseConfirmations
    /// takes any number of Guids, including none.
    /// </summary>
    public interface IConfirmationController
    {
        /// <summary>
        /// Activates a confirmation.
        /// </summary>
        /// <param name="view">The confirmation to activate.</param>
        /// <param name="host">The host where this confirmation should be shown.</param>
        /// <param name="isModal">If true, confirmation is shown modal.</param>
        void ActivateConfirmation(IView view, string host, bool isModal);

        /// <summary>
        /// Closes confirmations that correspond to the provided tokens.
        /// for popup host it will close all confirmations inside a popup host.
        /// </summary>
        /// <param name="token">Tokens that should be removed from the window host.</param>
        void CloseConfirmations(params Guid[] tokens);
        /// <summary>
        /// Check if there is a confirmation with specific name queued or open.
        /// In case of Popup host check only for popup confirmations.
        /// </summary>
        /// <param name="confirmationName">Name of the caller view</param>
        /// <returns>Returns true if there is a confirmation queued or active</returns>
        bool CanShowConfirmation(string confirmationName);
    }
}
