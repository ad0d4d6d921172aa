/*
 * WPF code-behind whose constructor just builds the view from its XAML markup.
 */
using System.Windows.Controls;

namespace Galmeria.Phoenix.GenieViews.ClientList
{
    public partial class ClientListOldView
    {
        public ClientListOldView()
        {
            InitializeComponent();
        }
    }
}
