/*
 * A PhoenixReportView subclass whose constructor only loads its XAML markup.
 */
using System.Windows;
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.ClientReport
{
    /// <summary>
    /// Interaction logic for ClientReportView.xaml
    /// </summary>
    public partial class ClientReportView : PhoenixReportView
    {
        public ClientReportView()
        {
            // Builds the elements declared in ClientReportView.xaml; named elements stay null
            // until this runs.
            InitializeComponent();
        }
    }
}
