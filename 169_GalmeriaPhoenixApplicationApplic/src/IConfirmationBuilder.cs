using System;
using System.Collections.Generic;

namespace Galmeria.Phoenix.Application.ApplicationCore
{
    /// <summary>
    /// Fluent builder: every With/Use/As/Make call returns the builder, and ShowModal or
    /// ShowNonModal ends the chain.
    /// </summary>
    public interface IConfirmationBuilder
    {
        /// <summary>
        /// Takes resource keys that are resolved to localized text, unlike the Func overload.
        /// </summary>
        IConfirmationBuilder WithTitleAndContentKeys(string titleKey, string contentKey);

        /// <summary>
        /// The delegates are invoked to produce the title and content text rather than fixed
        /// strings.
        /// </summary>
        IConfirmationBuilder WithTitleAndContent(Func<string> title, Func<string> content);

        IConfirmationBuilder WithSeverity(Severity severity);

        /// <summary>
        /// The token can later be passed to IConfirmationService.CloseConfirmations to close this
        /// dialog.
        /// </summary>
        IConfirmationBuilder WithToken(Guid token);

        IConfirmationBuilder WithInlineBanner(Severity severity, string messageKey);

        IConfirmationBuilder WithBottomInlineBanner(Severity severity, string messageKey);

        IConfirmationBuilder UseConfirmationView(string view);

        IConfirmationBuilder AsTopMost();

        IConfirmationBuilder WithState(object state);

        /// <summary>
        /// Dictionary keys name the commands; the Action&lt;object&gt; overload receives an
        /// argument.
        /// </summary>
        IConfirmationBuilder WithCommands(IDictionary<string, Action> commands);

        IConfirmationBuilder WithCommands(IDictionary<string, Action<object>> commands);

        IConfirmationBuilder WithCommands(IEnumerable<IPhoenixCommand> commands);

        IConfirmationBuilder WithHelp(string helpId);

        /// <summary>
        /// Provide a token of a confirmation that should be closed when this confirmation is shown.
        /// </summary>
        /// <param name="token"></param>
        /// <returns></returns>
        IConfirmationBuilder WithSuppressCommand(string token);

        IConfirmationBuilder WithLink(string labelKey, string link);

        /// <summary>
        /// Adds a button to attach support files.
        /// </summary>
        IConfirmationBuilder WithSaveSupportFile();

        /// <summary>
        /// The action receives the checkbox value; isChecked gives the initial state.
        /// </summary>
        IConfirmationBuilder WithCheckboxOption(string labelKey, Action<bool> action, bool isChecked);

        /// <summary>
        /// Uses multiple buttons of which one will be displayed as Primary.
        /// </summary>
        IConfirmationBuilder MakePrimary(string commandId);

        /// <summary>
        /// Uses an "OK" button as primary.
        /// </summary>
        IConfirmationBuilder WithPrimaryOk();

        /// <summary>
        /// Uses multiple radio buttons that display the supplied labels and run the related command on selection.
        /// </summary>
        IConfirmationBuilder WithRadioButtons(IEnumerable<IPhoenixCommand> commands);

        void ShowModal();

        void ShowNonModal();
    }
}
