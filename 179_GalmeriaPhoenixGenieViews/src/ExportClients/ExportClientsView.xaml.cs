/*
 * Code-behind for a PhoenixDialogBase view whose constructor only loads the XAML-defined layout.
 */
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.ExportClients
{
    /// <summary>
    /// Interaction logic for ExportClientsView.xaml
    /// </summary>
    public partial class ExportClientsView : PhoenixDialogBase
    {
        public ExportClientsView()
        {
            // Named XAML elements stay null until this call builds the markup.
            InitializeComponent();
        }
    }
}
