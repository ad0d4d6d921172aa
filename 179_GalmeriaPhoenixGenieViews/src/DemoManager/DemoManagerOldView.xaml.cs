/*
 * Code-behind for a PhoenixTool view; its constructor does nothing beyond loading the layout
 * declared in XAML.
 */
namespace Galmeria.Phoenix.GenieViews.DemoManager
{
    using Galmeria.Phoenix.CommonUI;

    /// <summary>
    /// Interaction logic for DemoManagerOldView.xaml
    /// </summary>
    public partial class DemoManagerOldView : PhoenixTool
    {
        public DemoManagerOldView()
        {
            InitializeComponent();
        }
    }
}
