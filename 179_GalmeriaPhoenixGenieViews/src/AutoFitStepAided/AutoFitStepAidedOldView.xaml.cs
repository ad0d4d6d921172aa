/*
 * Code-behind for a WPF TabPanelViewBase view whose content and behavior all come from its XAML
 * markup.
 */
using System.Windows;
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.AutoFitStepAided
{
	/// <summary>
	/// Interaction logic for AutoFitStepAidedOldView.xaml
	/// </summary>
	public partial class AutoFitStepAidedOldView : TabPanelViewBase
    {                             
        public AutoFitStepAidedOldView ()
        {
            // Builds the XAML-declared elements; named element fields stay null until this runs.
            InitializeComponent ();
        }
    }
}
