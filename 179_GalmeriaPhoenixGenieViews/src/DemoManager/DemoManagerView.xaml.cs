/*
 * Code-behind for a PhoenixTool view whose constructor only builds the content its XAML markup
 * declares.
 */
namespace Galmeria.Phoenix.GenieViews.DemoManager
{
    using Galmeria.Phoenix.CommonUI;

    /// <summary>
    /// Interaction logic for DemoManagerView.xaml
    /// </summary>
    public partial class DemoManagerView : PhoenixTool
    {
        public DemoManagerView()
        {
            InitializeComponent();
        }
    }
}
