namespace Galmeria.Phoenix.GenieViews.Automatics
{
    using Galmeria.Phoenix.CommonUI;

    /// <summary>
    /// Interaction logic for AutomaticsView.xaml
    /// </summary>
    public partial class AutomaticsView : PhoenixTool
    {
        /// <summary>
        /// Only loads the XAML. Behaviour comes from AutomaticsViewModel.
        /// </summary>
        public AutomaticsView()
        {
            InitializeComponent();
        }
    }
}
