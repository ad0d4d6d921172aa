/*
 * Code-behind for a tab panel view built on TabPanelViewBase; it adds nothing beyond loading its
 * paired XAML.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.DemoManager
{
    /// <summary>
    /// Interaction logic for DemoFlexWizardFinishStepOldView.xaml
    /// </summary>
    public partial class DemoFlexWizardFinishStepOldView : TabPanelViewBase
    {
        public DemoFlexWizardFinishStepOldView()
        {
            // Builds the element tree from the XAML markup; any named elements stay null until
            // this call runs.
            InitializeComponent();
        }
    }
}
