/*
 * Code-behind for a tab panel view; it derives from TabPanelViewBase and only loads its paired
 * XAML on construction.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.DemoManager
{
    /// <summary>
    /// Interaction logic for DemoFlexWizardGetReadyStepOldView.xaml
    /// </summary>
    public partial class DemoFlexWizardGetReadyStepOldView : TabPanelViewBase
    {
        public DemoFlexWizardGetReadyStepOldView()
        {
            // WPF generates InitializeComponent from the XAML; removing this call leaves the view
            // empty of declared content.
            InitializeComponent();
        }
    }
}
