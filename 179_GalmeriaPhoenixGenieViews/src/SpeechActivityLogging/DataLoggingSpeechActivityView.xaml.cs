/*
 * Code-behind for a XAML view deriving from a shared base class that only loads its markup when
 * constructed.
 */
using System.Windows.Controls;

namespace Galmeria.Phoenix.GenieViews.SpeechActivityLogging
{
    /// <summary>
    /// Interaction logic for DataLoggingSpeechActivityView.xaml
    /// </summary>
    public partial class DataLoggingSpeechActivityView : CommonUI.TabPanelViewBase
    {
        public DataLoggingSpeechActivityView()
        {
            // Creates the elements declared in the XAML and assigns any named elements to their
            // generated fields.
            InitializeComponent();
        }
    }
}
