using System.Windows;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Graphs;
using Galmeria.Phoenix.Core.Utils;
using Galmeria.Phoenix.GenieViews.AudiometricRecdReug.Presentation;
using Galmeria.Phoenix.GenieViews.AudiometricRecdReug.ViewModel;
using Galmeria.Phoenix.GenieViews.AudiometricRecdReug.ViewModel.GraphViewModels;
using static Galmeria.Phoenix.ApplicationCore.Interfaces.Audiometry.Measurement.AudiometricExtendedRecruitmentContext;
using static Galmeria.Phoenix.ApplicationCore.Interfaces.Audiometry.Measurement.RecruitmentTrialsPair;

namespace Galmeria.Phoenix.GenieViews.AudiometricRecdReug
{
    /// <summary>
    /// Interaction logic for AudiometricRecdReugOldView.xaml
    /// </summary>
    public partial class AudiometricRecdReugOldView : PhoenixTool
    {
        /// <summary>
        /// Builds the two-ear layout from the XAML: right ear in the first column, left ear in the
        /// second, each with a graph, legend and value table.
        /// </summary>
        public AudiometricRecdReugOldView()
        {
            // InitializeComponent must run before any named element such as RightGraph or LeftGrid
            // is touched, or those fields are still null.
            this.InitializeComponent();
        }
    }
}
