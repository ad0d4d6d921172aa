/*
 * Backs the unhandled-exception confirmation dialog. AddCommands builds the buttons: Ok always,
 * Cancel only when the app setting CanCancelUnhandledException is "true", and a left-aligned
 * SaveSupportFile. The Instructions text key follows the same setting, so the wording matches
 * whether Cancel is offered. Cancel is not hooked automatically by the base class.
 */
namespace Galmeria.Phoenix.GenieViews.UnhandledExceptionDialog
{
    using System;
    using System.Collections.Generic;
    using System.Configuration;

    using Galmeria.Phoenix.CommonUI;
    using Galmeria.Phoenix.Composition;

    /// <summary>
    /// ViewModel holding unhandled exception content
    /// </summary>
    [Export(typeof(UnhandledExceptionViewModel), IsSingleton = false)]
    public class UnhandledExceptionViewModel : ConfirmationDialogViewModelBase
    {
        [ImportingConstructor]
        public UnhandledExceptionViewModel(IViewModelSupport viewModelSupport)
            : base(viewModelSupport)
        {
        }

        /// <inheritdoc/>
        protected override bool AutomaticallyHookCancelButton
        {
            get
            {
                // Returning false stops the base from wiring a Cancel button itself; AddCommands
                // adds Cancel only when configuration allows it.
                return false;
            }
        }

        /// <summary>
        /// Gets or sets the instructions to display in the dialog.
        /// </summary>
        public UIDataItem Instructions
        {
            get
            {
                // Kept in the base class's named backing store under "Instructions"; the getter
                // and setter must use the same key.
                return this.GetBackingValue<UIDataItem>("Instructions");
            }

            set
            {
                this.SetBackingValue(value, "Instructions");
            }
        }

        /// <summary>
        /// Overrides <see cref="ViewModelBase.AddCommands"/>. Adds necessary commands.
        /// </summary>
        protected override void AddCommands()
        {
            // Setup default UICommands
            base.AddCommands();

            // Ok closes the dialog with DialogResult set to false.
            this.Commands.Add(new UICommand(() => this.DialogResult = false) { Id = "Ok", LabelKey = "String.Confirmation.Command.Ok.Label" });
            // The comparison ignores case, so "True" or "TRUE" enable Cancel; a missing key gives
            // null, which string.Compare orders before "true", so no Cancel is added.
            if (string.Compare(ConfigurationManager.AppSettings["CanCancelUnhandledException"], "true", StringComparison.OrdinalIgnoreCase) == 0)
            {
                this.Commands.Add(new UICommand(() => this.DialogResult = true) { Id = "Cancel", LabelKey = "String.Confirmation.Command.Cancel.Label" });
                // Instructions use the text key that matches a dialog with a Cancel button.
                this.Instructions = new UIDataItem() { LabelKey = "String.Confirmation.UnhandledException.Content2" };
            }
            else
            {
                this.Instructions = new UIDataItem() { LabelKey = "String.Confirmation.UnhandledException.Content2.NoCancel" };
            }

            // Added last, after Ok and the optional Cancel, and placed on the left instead of with
            // the other buttons.
            this.Commands.Add(new UICommand(this.GetCommand("SaveSupportFile"))
            {
                Id = "SaveSupportFile",
                LabelKey = "String.Common.Command.SaveSupportFile.Label",
                Alignment = ButtonAlignment.Left
            });
        }

        /// <inheritdoc/>
        protected override void InitializeConfirmationCommands(IDictionary<string, Action> actionsMapping, IDictionary<string, Func<bool>> canExecutes = null, string primaryCommandId = null)
        {
            // Forwards actionsMapping and primaryCommandId but not canExecutes; the two flags and
            // the null argument are fixed for this dialog.
            this.MapCommandsWithUserDefinedActionsInternal(actionsMapping, true, false, null, primaryCommandId);
        }
    }
}
