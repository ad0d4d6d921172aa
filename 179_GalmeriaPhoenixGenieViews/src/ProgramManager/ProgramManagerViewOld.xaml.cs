/*
 * Holds the data for one change to a program entry (index, sided slot configuration and kind of
 * change), beside a tool view built only from its markup.
 */
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.GenieViews;
using Galmeria.Phoenix.GenieViews.ProgramManager;

namespace Galmeria.Phoenix.GenieViews.ProgramManager
{
    public class ProgramChangeData
    {
        public int ProgramIndex { get; set; }
        public Sideable<SlotConfiguration> Configuration { get; set; }
        public ProgramChangeKind Change { get; set; }
    }

    /// <summary>
    /// Interaction logic for ProgramManagerViewOld.xaml
    /// </summary>
    public partial class ProgramManagerViewOld : PhoenixTool
    {
        public ProgramManagerViewOld()
        {
            // Loads the companion markup; without it the view has no content.
            InitializeComponent();
        }
    }
}
