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
