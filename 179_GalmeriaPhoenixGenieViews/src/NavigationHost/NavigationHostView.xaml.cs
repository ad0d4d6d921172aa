/*
 * WPF code-behind for a PhoenixViewBase view; construction only loads its XAML-declared content.
 */
using System.Windows.Controls;
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.NavigationHost
{
    /// <summary>
    /// NavigationHost Viewcode
    /// </summary>
    public partial class NavigationHostView : PhoenixViewBase
    {
        public NavigationHostView()
        {
            InitializeComponent();
        }
    }
}
