/*
 * Code-behind deriving from PhoenixDialogBase; its constructor only loads the content declared in
 * XAML.
 */
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.TinnitusWearingTimeWarning
{
    public partial class TinnitusWearingTimeWarningView : PhoenixDialogBase
    {
        public TinnitusWearingTimeWarningView()
        {
            InitializeComponent();
        }
    }
}
