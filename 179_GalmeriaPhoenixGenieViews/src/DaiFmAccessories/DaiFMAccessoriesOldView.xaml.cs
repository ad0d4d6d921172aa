/*
 * Code-behind for a WPF view that does nothing but load its XAML-defined markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace Galmeria.Phoenix.GenieViews.DaiFmAccessories {
    /// <summary>
    /// Interaction logic for DaiFmAccessoriesOldView.xaml
    /// </summary>
    public partial class DaiFmAccessoriesOldView {
        public DaiFmAccessoriesOldView() : base() {
            // Named XAML elements stay null until this call builds the element tree.
            InitializeComponent();
        }
    }
}
