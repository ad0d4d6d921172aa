/*
 * Code-behind for a TabPanelViewBase view that only loads its XAML; it needs no WPF namespaces
 * itself.
 */
using System.Diagnostics.CodeAnalysis;
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.DemoManager
{
    /// <summary>
    /// Interaction logic for DemoFlexWizardUpdateStepOldView.xaml
    /// </summary>
    public partial class DemoFlexWizardUpdateStepOldView : TabPanelViewBase
    {
        public DemoFlexWizardUpdateStepOldView()
        {
            // Loads the paired markup so the declared elements exist once the constructor returns.
            InitializeComponent();
        }
    }
}
