/*
 * WPF code-behind for a TabPanelViewBase view that only loads its XAML layout.
 */
using System.Windows;
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.AutoFitStepAided
{
    /// <summary>
    /// Interaction logic for AutoFitStepAidedView.xaml
    /// </summary>
    public partial class AutoFitStepAidedView : TabPanelViewBase
    {
        public AutoFitStepAidedView()
        {
            // Parses the markup and assigns named elements, so it must come before any code
            // touching them.
            InitializeComponent();
        }
    }
}
