/*
 * Code-behind for a dialog derived from PhoenixDialogBase; all of its content and layout come from
 * its XAML markup, which the constructor loads.
 */
using Galmeria.Phoenix.CommonUI;
// using Galmeria.Phoenix.Core;

namespace Galmeria.Phoenix.GenieViews.VerifitBinauralSoundFieldAssist
{
    /// <summary>
    /// Interaction logic for VerifitBinauralSoundFieldAssistOldView.xaml
    /// </summary>
    public partial class VerifitBinauralSoundFieldAssistOldView : PhoenixDialogBase
    {
        public VerifitBinauralSoundFieldAssistOldView()
        {
            InitializeComponent();
        }
    }
}
