/*
 * Code-behind for the AutomaticsOldView XAML tool; the constructor just loads its markup.
 */
namespace Galmeria.Phoenix.GenieViews.Automatics
{
    using Galmeria.Phoenix.CommonUI;

    /// <summary>
    /// Interaction logic for AutomaticsOldView.xaml
    /// </summary>
    public partial class AutomaticsOldView : PhoenixTool
    {
        public AutomaticsOldView()
        {
            InitializeComponent();
        }
    }
}
