/*
 * Code-behind for a XAML view deriving from a shared base class, with no logic beyond loading its
 * markup.
 */
using System.Windows.Controls;

namespace Galmeria.Phoenix.GenieViews.SpeechActivityLogging
{
    /// <summary>
    /// Interaction logic for DataLoggingSpeechActivityOldView.xaml
    /// </summary>
    public partial class DataLoggingSpeechActivityOldView : CommonUI.TabPanelViewBase
    {
        public DataLoggingSpeechActivityOldView()
        {
            // The generated half of this partial class defines this method, which creates the
            // elements declared in the XAML.
            InitializeComponent();
        }
    }
}
