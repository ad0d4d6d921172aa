using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.ExternalModuleLaunchErrorDialog
{
    /// <summary>
    /// This view inherits from PhoenixDialogBase as it is launched as a dialog.
    /// Interaction logic for ExternalModuleErrorDialogView.xaml
    /// </summary>
    [ZENTATRAObsolete]
    public partial class ExternalModuleErrorDialogView : PhoenixDialogBase
    {
        public ExternalModuleErrorDialogView()
        {
            // Builds the dialog from its XAML; named elements stay null until this call returns.
            InitializeComponent();
        }
    }
}
