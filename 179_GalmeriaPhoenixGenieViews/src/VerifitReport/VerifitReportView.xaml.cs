/*
 * Code-behind for a report view that inherits PhoenixReportView and loads its XAML-defined layout
 * on construction.
 */
namespace Galmeria.Phoenix.GenieViews.VerifitReport
{
    using Galmeria.Phoenix.CommonUI;

    /// <summary>
    /// Interaction logic for VerifitReportView.xaml
    /// </summary>
    public partial class VerifitReportView : PhoenixReportView
    {
        public VerifitReportView()
        {
            // Builds the markup's element tree; without this call the view shows none of its XAML
            // content.
            this.InitializeComponent();
        }
    }
}
