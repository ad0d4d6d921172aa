/*
 * Code-behind for a dialog that derives from PhoenixDialogBase; construction only builds its
 * XAML-declared content, with no further logic here.
 */
namespace Galmeria.Phoenix.GenieViews.QuickToolsConfirmationDialog
{
    #region Using Directives

    using Galmeria.Phoenix.CommonUI;

    using Galmeria.Phoenix.GenieViews.QuickToolsConfirmationDialog;

    #endregion

    public partial class QuickToolsConfirmationDialogView : PhoenixDialogBase
    {
        #region Constructors and Destructors

        public QuickToolsConfirmationDialogView()
        {
            // Loads the dialog's layout from its paired XAML markup, which must run before any of
            // those controls can be used.
            this.InitializeComponent();
        }

        #endregion
    }
}
