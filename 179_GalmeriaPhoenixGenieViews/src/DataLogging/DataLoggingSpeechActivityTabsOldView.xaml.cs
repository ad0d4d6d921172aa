/*
 * Code-behind for a view deriving from TabPanelViewBase; its constructor only builds the controls
 * declared in the paired XAML markup.
 */
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.DataLogging
{
    /// <summary>
    /// Interaction logic for DataLoggingSpeechActivityTabsOldView.xaml
    /// </summary>
    public partial class DataLoggingSpeechActivityTabsOldView : TabPanelViewBase
    {
        public DataLoggingSpeechActivityTabsOldView()
        {
            InitializeComponent();
        }
    }
}
