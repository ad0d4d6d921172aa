/*
 * Code-behind for a dialog marked with ZENTATRAObsolete and derived from PhoenixDialogBase; its
 * constructor only loads the layout declared in its XAML.
 */
using Galmeria.Phoenix.CommonUI;
// using Galmeria.Phoenix.Core;

namespace Galmeria.Phoenix.GenieViews.VerifitLinkVentingAutoselection
{
    /// <summary>
    /// Interaction logic for MeasurementMayNotBeAccurateView.xaml
    /// </summary>
    [ZENTATRAObsolete]
    public partial class MeasurementMayNotBeAccurateView : PhoenixDialogBase
    {
        public MeasurementMayNotBeAccurateView()
        {
            InitializeComponent();
        }
    }
}
