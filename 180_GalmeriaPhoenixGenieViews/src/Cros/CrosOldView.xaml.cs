using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.Cros
{
    /// <summary>
    /// The CROS page CrosModule registers as "CrosView" when the new streaming/audio-control windows are off; no markup of it ships, so the page
    /// declares no content of its own.
    /// </summary>
    public partial class CrosOldView : PhoenixViewBase
    {
        public CrosOldView()
        {
            InitializeComponent();
        }
    }
}
