using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.Tinnitus
{
    /// <summary>
    /// Interaction logic for TinnitusView.xaml
    /// </summary>
    public partial class TinnitusView : PhoenixTool
    {
        /// <summary>
        /// Layout and bindings come from TinnitusView.xaml; this class adds no behavior.
        /// </summary>
        public TinnitusView()
        {
            // Must run first so the markup-defined elements exist before use.
            InitializeComponent();
        }
    }
}
