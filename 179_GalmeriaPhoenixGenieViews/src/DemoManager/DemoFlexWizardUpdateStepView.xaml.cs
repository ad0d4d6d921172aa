/*
 * Code-behind for a tab panel view derived from TabPanelViewBase; it holds no logic besides
 * loading its XAML.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.DemoManager
{
    /// <summary>
    /// Interaction logic for DemoFlexWizardUpdateStepView.xaml
    /// </summary>
    public partial class DemoFlexWizardUpdateStepView : TabPanelViewBase
    {
        public DemoFlexWizardUpdateStepView()
        {
            // Generated from the XAML; it connects the markup to this class, so it must run before
            // the view is shown.
            InitializeComponent();
        }
    }
}
