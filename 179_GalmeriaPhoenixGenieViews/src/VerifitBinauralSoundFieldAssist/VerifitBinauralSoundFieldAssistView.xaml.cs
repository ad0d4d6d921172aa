/*
 * Code-behind for a dialog derived from PhoenixDialogBase, with no logic of its own beyond loading
 * the layout declared in its XAML.
 */
using Galmeria.Phoenix.CommonUI;
// using Galmeria.Phoenix.Core;

namespace Galmeria.Phoenix.GenieViews.VerifitBinauralSoundFieldAssist
{
    /// <summary>
    /// Interaction logic for VerifitBinauralSoundFieldAssistView.xaml
    /// </summary>
    public partial class VerifitBinauralSoundFieldAssistView : PhoenixDialogBase
    {
        public VerifitBinauralSoundFieldAssistView()
        {
            InitializeComponent();
        }
    }
}
