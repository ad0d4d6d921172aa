using System.Windows;
using Galmeria.Phoenix.CommonUI;
// No part holds this namespace, nothing here uses it: using Galmeria.Phoenix.CommonUI.Graphs;
// No part holds this namespace, nothing here uses it: using Galmeria.Phoenix.Core.Utils;
// No part holds this namespace, nothing here uses it: using Galmeria.Phoenix.GenieViews.AudiometricRecdReug.Presentation;
// No part holds this namespace, nothing here uses it: using Galmeria.Phoenix.GenieViews.AudiometricRecdReug.ViewModel;
// No part holds this namespace, nothing here uses it: using Galmeria.Phoenix.GenieViews.AudiometricRecdReug.ViewModel.GraphViewModels;
// No part holds this namespace, nothing here uses it: using static Galmeria.Phoenix.ApplicationCore.Interfaces.Audiometry.Measurement.AudiometricExtendedRecruitmentContext;
// No part holds this namespace, nothing here uses it: using static Galmeria.Phoenix.ApplicationCore.Interfaces.Audiometry.Measurement.RecruitmentTrialsPair;

namespace Galmeria.Phoenix.GenieViews.AudiometricRecdReug
{
    /// <summary>
    /// Interaction logic for AudiometricRecdReugView.xaml
    /// </summary>
    public partial class AudiometricRecdReugView : PhoenixTool
    {
        /// <summary>
        /// Has the same layout as AudiometricRecdReugOldView, so a change to either screen's markup
        /// may need matching in the other.
        /// </summary>
        public AudiometricRecdReugView()
        {
            // Named elements like RightGraph and LeftGrid stay null until InitializeComponent has
            // loaded the markup.
            this.InitializeComponent();
        }
    }
}
