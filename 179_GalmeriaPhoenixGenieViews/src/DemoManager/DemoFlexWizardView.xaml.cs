/*
 * Code-behind for a wizard dialog derived from PhoenixWizardDialog; it adds no behaviour beyond
 * loading its XAML.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.DemoManager
{
    /// <summary>
    /// Interaction logic for DemoFlexWizardView.xaml
    /// </summary>
    public partial class DemoFlexWizardView : PhoenixWizardDialog
    {
        public DemoFlexWizardView()
        {
            // Loads the dialog's markup; code that uses declared elements belongs after this call.
            InitializeComponent();
        }
    }
}
