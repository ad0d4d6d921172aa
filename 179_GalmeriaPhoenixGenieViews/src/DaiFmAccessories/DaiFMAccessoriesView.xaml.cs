/*
 * Code-behind for a second WPF view whose constructor only loads its XAML markup, like the view
 * above.
 */
using System.Windows;
using System.Windows.Controls;

namespace Galmeria.Phoenix.GenieViews.DaiFmAccessories {
    /// <summary>
    /// Interaction logic for DaiFmAccessoriesView.xaml
    /// </summary>
    public partial class DaiFmAccessoriesView {
        public DaiFmAccessoriesView() : base() {
            // Any constructor logic touching named elements must come after this call.
            InitializeComponent();
        }
    }
}
