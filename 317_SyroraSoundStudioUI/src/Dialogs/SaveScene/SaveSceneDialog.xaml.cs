using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using Syrora.SoundStudio.UI.Infrastructure;
using ReactiveUI;

namespace Syrora.SoundStudio.UI.Dialogs.SaveScene
{
    [ExcludeFromCodeCoverage]
    public partial class SaveSceneDialog : BaseDialog, IViewFor<SaveSceneDialogVm>
    {
        public SaveSceneDialog()
        {
            InitializeComponent();
        }

        public SaveSceneDialogVm ViewModel
        {
            // This is null when the DataContext is not a SaveSceneDialogVm.
            get { return DataContext as SaveSceneDialogVm; }
            set { DataContext = value; }
        }

        private void OnSaveButtonClick(object sender, RoutedEventArgs e)
        {
            // Clicking 'Save' turns validation back on, so errors in the title are reported again.
            ViewModel.EnableSaveDespiteValidationErrors = false;

            // This ensures that the TitleTextBox actually gets validated, even when the 'OnTitleTextBoxTextChanged' handler
            // has cleared its validation errors before.
            TitleTextBox.GetBindingExpression(TextBox.TextProperty)?.UpdateSource();
        }

        private void OnTitleTextBoxTextChanged(object sender, TextChangedEventArgs e)
        {
            // The TextChanged event also fires while the dialog is being built and bound. That is
            // not user input, so it must not turn validation off or clear errors.
            if (!IsLoaded)
            {
                return;
            }

            // Once the user types, saving is allowed despite title errors until the next click on
            // 'Save' turns validation back on.
            ViewModel.EnableSaveDespiteValidationErrors = true;

            // Whenever the TitleTextBox text has been changed, we want to hide any (possibly) visible validation errors -
            // ie. the error bubble and any error template reactions - but only when the user explicitly enters some input.
            var bindingExpression = TitleTextBox.GetBindingExpression(TextBox.TextProperty);
            if (bindingExpression != null)
            {
                Validation.ClearInvalid(bindingExpression);
            }
        }
    }
}
