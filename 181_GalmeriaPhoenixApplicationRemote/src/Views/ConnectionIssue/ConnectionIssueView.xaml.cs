/*
 * Code-behind for a WPF view whose content comes entirely from its XAML markup.
 */
using System.Windows.Controls;
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.Application.RemoteAssistance.Views.ConnectionIssue
{
    public partial class ConnectionIssueView : PhoenixViewBase
    {
        public ConnectionIssueView()
        {
            // Loads the XAML-defined visual tree; without this call the view shows nothing.
            this.InitializeComponent();
        }
    }
}
