/*
 * Code-behind for a TabPanelViewBase view whose content comes entirely from its XAML, with no
 * extra behaviour here.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.DemoManager
{
    /// <summary>
    /// Interaction logic for DemoFlexWizardFinishStepView.xaml
    /// </summary>
    public partial class DemoFlexWizardFinishStepView : TabPanelViewBase
    {
        public DemoFlexWizardFinishStepView()
        {
            // Loads the markup first, so any code added after this line can rely on the declared
            // elements existing.
            InitializeComponent();
        }
    }
}
