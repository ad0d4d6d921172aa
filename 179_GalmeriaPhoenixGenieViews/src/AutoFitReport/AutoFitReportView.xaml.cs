/*
 * WPF report view built on PhoenixReportView, whose only code loads its XAML markup.
 */
using System.Windows;
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.AutoFitReport
{
    /// <summary>
    /// Interaction logic for AutoFitReportView.xaml
    /// </summary>
    public partial class AutoFitReportView : PhoenixReportView
    {
        public AutoFitReportView()
        {
            // Without this call, the content declared in the XAML never appears.
            InitializeComponent();
        }
    }
}
