/*
 * Code-behind for a PhoenixTool view marked ZENTATRAObsolete; its constructor only builds the
 * controls declared in its XAML markup.
 */
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.DataLogging
{
    /// <summary>
    /// Interaction logic for DataLoggingView.xaml
    /// </summary>
    [ZENTATRAObsolete]
    public partial class DataLoggingView : PhoenixTool
    {
        public DataLoggingView()
        {
            InitializeComponent();        
        }
    }
}
