/*
 * WPF code-behind for a view whose content is defined entirely in its XAML markup.
 */
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.DataLoggingSummary
{
    /// <summary>
    /// Interaction logic for DataLoggingSummaryOldView.xaml
    /// </summary>
    public partial class DataLoggingSummaryOldView : TabPanelViewBase
    {
        #region Construction

        public DataLoggingSummaryOldView()
        {
            // Loads the markup; named XAML elements stay null until this runs.
            InitializeComponent();
        }

        #endregion
    }
}
