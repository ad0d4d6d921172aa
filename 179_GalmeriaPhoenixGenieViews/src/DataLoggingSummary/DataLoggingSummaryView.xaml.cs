/*
 * WPF code-behind that adds no logic; its layout comes entirely from the XAML markup.
 */
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.DataLoggingSummary
{
    /// <summary>
    /// Interaction logic for DataLoggingSummaryView.xaml
    /// </summary>
    public partial class DataLoggingSummaryView : PhoenixTool
    {
        #region Construction

        public DataLoggingSummaryView()
        {
            // Builds the element tree declared in the XAML before the view is shown.
            InitializeComponent();
        }
        #endregion
    }
}
