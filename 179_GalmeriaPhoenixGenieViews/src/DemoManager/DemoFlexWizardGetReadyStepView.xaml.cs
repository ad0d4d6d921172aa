/*
 * Code-behind for a TabPanelViewBase view; construction just loads the matching XAML, which
 * defines what the view shows.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.DemoManager
{
    /// <summary>
    /// Interaction logic for DemoFlexWizardGetReadyStepView.xaml
    /// </summary>
    public partial class DemoFlexWizardGetReadyStepView : TabPanelViewBase
    {
        public DemoFlexWizardGetReadyStepView()
        {
            // Must stay the constructor's first step, so the elements declared in XAML exist
            // before anything touches them.
            InitializeComponent();
        }
    }
}
