/*
 * Code-behind that only builds the tab panel whose layout comes entirely from its XAML, adding no
 * handlers or state.
 */
using System.Windows;
using System.Windows.Controls;
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.PrintLayoutsPreferences
{
    /// <summary>
    /// Interaction logic for PrintLayoutsPreferencesView.xaml
    /// </summary>
    public partial class PrintLayoutsPreferencesView : TabPanelViewBase
    {
        public PrintLayoutsPreferencesView()
        {
            // Loads the XAML content; any code touching named elements must run after this call,
            // not before.
            InitializeComponent();
        }
    }
}
