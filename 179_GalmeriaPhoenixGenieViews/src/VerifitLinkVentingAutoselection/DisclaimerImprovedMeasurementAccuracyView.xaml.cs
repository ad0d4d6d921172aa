/*
 * Code-behind for two WPF dialogs deriving from PhoenixDialogBase, an older and a current one,
 * whose constructors only load their markup.
 */
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.VerifitLinkVentingAutoselection
{
    /// <summary>
    /// Interaction logic for DisclaimerImprovedMeasurementAccuracyOldView
    /// </summary>
    public partial class DisclaimerImprovedMeasurementAccuracyOldView : PhoenixDialogBase
    {
        /// <inheritdoc/>
        public DisclaimerImprovedMeasurementAccuracyOldView()
        {
            // InitializeComponent loads this dialog's paired XAML, without which it shows no
            // content.
            InitializeComponent();
        }
    }

    /// <summary>
    /// Interaction logic for DisclaimerImprovedMeasurementAccuracyView
    /// </summary>
    public partial class DisclaimerImprovedMeasurementAccuracyView : PhoenixDialogBase
    {
        /// <inheritdoc/>
        public DisclaimerImprovedMeasurementAccuracyView()
        {
            // Loads the XAML markup of the current dialog variant.
            InitializeComponent();
        }
    }
}
