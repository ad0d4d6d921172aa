using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.InSituAudiometry
{
    /// <summary>
    /// The view InSituAudiometryModule registers; no layout of it is held, so its page is the plainest one.
    /// </summary>
    public partial class InSituAudiometryIntroductionDialogView : PhoenixDialogBase
    {
        public InSituAudiometryIntroductionDialogView()
        {
            InitializeComponent();
        }
    }
}
