namespace Galmeria.Phoenix.CommonUI;

using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Composition;

/// <summary>
/// View model for the extended <see cref="IConfirmationService" />
/// </summary>
[Export(typeof(ExtendedConfirmationViewModel), IsSingleton = false)]
public class ExtendedConfirmationViewModel : ConfirmationDialogViewModelBase
{
    [ImportingConstructor]
    public ExtendedConfirmationViewModel(IViewModelSupport viewModelSupport) : base(viewModelSupport)
    {
    }

    /// <summary>
    /// Assigns all properties about the confirmation dialog from the specified <see cref="IConfirmationData" />.
    /// </summary>
    /// <param name="data">Contains all the information needed to display and operate the confirmation dialog.</param>
    internal override void InitializeConfirmation(IConfirmationData data)
    {
        if (data == null)
        {
            return;
        }

        this.SetupUserDefinedCommands(data.CommandsList);
        this.InitializeConfirmationContent(data.HeaderKey,
                                           data.ContentKey,
                                           data.Severity,
                                           data.HeaderResolver,
                                           data.ContentResolver,
                                           data.IsTopmost,
                                           data.DefaultKeyCommandOnClose,
                                           data.InlineBanner,
                                           data.BottomInlineBanner);
    }

    // Prepare the dialog and properties about dialog commands...
    private void SetupUserDefinedCommands(IEnumerable<IUICommand> commands, IDictionary<string, Func<bool>>? canExecutes = null)
    {
        // Commands are appended, so calling this twice duplicates them; a null list is passed
        // straight to AddRange.
        this.Commands.AddRange(commands);
        // After the commands are added, each one is wired to close the dialog, with optional
        // can-execute checks keyed by command.
        this.AddCloseForEachCommands(canExecutes);
    }
}
