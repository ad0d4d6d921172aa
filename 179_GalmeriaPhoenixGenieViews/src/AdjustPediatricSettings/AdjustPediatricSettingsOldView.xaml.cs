/*
 * Code-behind for a PhoenixDialogBase dialog tagged ZENTATRAObsolete; its content comes entirely
 * from XAML markup.
 */
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
// using Phoenix.CoreContracts;

namespace Galmeria.Phoenix.GenieViews.AdjustPediatricSettings
{
    /// <summary>
    /// Interaction logic for AdjustPediatricSettingsOldView.xaml
    /// </summary>
    [ZENTATRAObsolete]
    public partial class AdjustPediatricSettingsOldView : PhoenixDialogBase
    {
        public AdjustPediatricSettingsOldView()
        {
            // Builds the XAML-declared element tree; named elements stay null until this runs.
            InitializeComponent();
        }
    }
}
