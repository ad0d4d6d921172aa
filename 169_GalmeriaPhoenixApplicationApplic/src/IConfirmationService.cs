using System;
using System.Collections.Generic;

namespace Galmeria.Phoenix.Application.ApplicationCore
{
    /// <summary>
    /// Shortcut overloads for common dialogs; Builder offers the full set of options.
    /// </summary>
    public interface IConfirmationService
    {

        IConfirmationBuilder Builder();


        void RequestConfirmation(string confirmationName, IDictionary<string, Action> commands, bool isModal = true);

        void RequestConfirmation(string confirmationName, IDictionary<string, Action> commands, object state, bool isModal = true);

        /// <summary>
        /// defaultKeyCommandOnClose names the command key used when the dialog is closed without a
        /// choice, "Cancel" by default.
        /// </summary>
        void RequestConfirmation(string confirmationName, IDictionary<string, Action> commands, Guid token, string defaultKeyCommandOnClose = "Cancel", bool isModal = true);

        void RequestConfirmation(string confirmationName, IDictionary<string, Action> commands, string headerKey, string contentKey, bool isModal = true, Severity severity = Severity.Info);

        void RequestConfirmation(string confirmationName, IDictionary<string, Action> commands, Severity severity, bool isModal = true);

        void RequestConfirmation(IDictionary<string, Action> commands, string headerKey, string contentKey, bool isModal = true);

        /// <summary>
        /// Request confirmation with localized text resources as header and content resolved upon dialog opening.
        /// </summary>
        void RequestConfirmation(IDictionary<string, Action> commands, string headerKey, string contentKey, Severity severity, bool isModal = true, bool isTopmost = false);

        /// <summary>
        /// Request confirmation with the header and content to be lazily evaluated just before the confirmation dialog opens.
        /// </summary>
        void RequestConfirmation(IDictionary<string, Action> commands, Func<string> headerResolver, Func<string> contentResolver, Severity severity = Severity.Info, bool isModal = true); // severity Info unless named (as the header/content-key overload; 174's BondingListBackupHelper names none)

        /// <summary>
        /// Closes the confirmations that were opened with these tokens.
        /// </summary>
        void CloseConfirmations(params Guid[] tokens);

        bool ShowUnhandledExceptionView();
    }
}
