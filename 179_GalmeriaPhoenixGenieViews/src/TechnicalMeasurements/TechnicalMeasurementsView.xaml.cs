/*
 * Code-behind for a PhoenixSideableDialog whose constructor only builds its XAML layout, so
 * behaviour comes from the markup and the base class.
 */
using System.Windows.Automation;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
// using Galmeria.Phoenix.CommonUI.Support.Translate;
// using Galmeria.Phoenix.CommonUI.Viewmodels;

namespace Galmeria.Phoenix.GenieViews.TechnicalMeasurements
{
    /// <summary>
    /// Interaction logic for TechnicalMeasurementsView.xaml
    /// </summary>
    public partial class TechnicalMeasurementsView : PhoenixSideableDialog
    {
        public TechnicalMeasurementsView()
        {
            // Must run before any named element from the XAML is used.
            InitializeComponent();
        }
    }
}
