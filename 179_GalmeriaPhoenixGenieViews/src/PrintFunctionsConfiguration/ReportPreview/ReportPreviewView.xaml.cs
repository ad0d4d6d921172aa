using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.PrintFunctionsConfiguration.ReportPreview
{
    /// <summary>
    /// The report preview dialog (view model <see cref="ReportPreviewViewModel"/>).
    /// </summary>
    public partial class ReportPreviewView : PhoenixDialogBase
    {
        public ReportPreviewView()
        {
            InitializeComponent();
        }
    }
}
