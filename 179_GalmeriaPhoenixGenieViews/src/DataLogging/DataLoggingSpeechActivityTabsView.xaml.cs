/*
 * Code-behind for a view deriving from PhoenixTool, whose constructor only builds the controls
 * declared in its paired XAML markup.
 */
using Galmeria.Phoenix.CommonUI;
namespace Galmeria.Phoenix.GenieViews.DataLogging
{
    /// <summary>
    /// Interaction logic for DataLoggingSpeechActivityTabsView.xaml
    /// </summary>
    public partial class DataLoggingSpeechActivityTabsView : PhoenixTool
    {
        public DataLoggingSpeechActivityTabsView()
        {
            InitializeComponent();
        }
    }
}
