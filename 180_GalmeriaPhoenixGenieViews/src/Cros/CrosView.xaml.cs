using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.Cros
{
    /// <summary>
    /// The CROS page CrosModule registers as "CrosView"; no markup of it ships, so the page
    /// declares no content of its own.
    /// </summary>
    public partial class CrosView : PhoenixViewBase
    {
        public CrosView()
        {
            InitializeComponent();
        }
    }
}
