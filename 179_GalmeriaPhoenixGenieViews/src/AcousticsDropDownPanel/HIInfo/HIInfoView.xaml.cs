using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.AcousticsDropDownPanel.HIInfo
{
    /// <summary>
    /// The view HIInfoModule registers for GenieHiInfoViewModel ("HIInfoAcousticsView"); no part held it (plainest page).
    /// </summary>
    public partial class HIInfoView : PhoenixViewBase
    {
        public HIInfoView()
        {
            InitializeComponent();
        }
    }
}
