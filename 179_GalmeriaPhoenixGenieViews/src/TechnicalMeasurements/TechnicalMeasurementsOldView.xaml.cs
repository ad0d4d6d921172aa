/*
 * Code-behind for a dialog built on PhoenixSideableDialog; its only work is loading the layout
 * declared in its XAML.
 */
using System.Windows.Automation;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
// using Galmeria.Phoenix.CommonUI.Support.Translate;
// using Galmeria.Phoenix.CommonUI.Viewmodels;

namespace Galmeria.Phoenix.GenieViews.TechnicalMeasurements
{
    /// <summary>
    /// Interaction logic for TechnicalMeasurementsOldView.xaml
    /// </summary>    
    public partial class TechnicalMeasurementsOldView : PhoenixSideableDialog
    {
        public TechnicalMeasurementsOldView()
        {
            // Builds the XAML-declared controls; without this call the dialog shows no content.
            InitializeComponent();
        }
    }
}
