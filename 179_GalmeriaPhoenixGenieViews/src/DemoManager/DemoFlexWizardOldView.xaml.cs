/*
 * Code-behind for a wizard dialog built on PhoenixWizardDialog; its only work is loading the
 * paired XAML.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.DemoManager
{
    /// <summary>
    /// Interaction logic for DemoFlexWizardOldView.xaml
    /// </summary>
    public partial class DemoFlexWizardOldView : PhoenixWizardDialog
    {
        public DemoFlexWizardOldView()
        {
            // Creates the dialog's declared content from markup; without this call the window
            // shows none of it.
            InitializeComponent();
        }
    }
}
