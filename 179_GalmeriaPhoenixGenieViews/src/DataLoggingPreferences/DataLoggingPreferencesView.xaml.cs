/*
 * Code-behind for a WPF view derived from TabPanelViewBase; its only work is loading the XAML
 * layout, so all visible content comes from markup.
 */
#region Using Directives

using Galmeria.Phoenix.CommonUI;

#endregion

namespace Galmeria.Phoenix.GenieViews.DataLoggingPreferences
{
    /// <summary>
    /// Interaction logic for DataLoggingPreferencesView.xaml
    /// </summary>
    public partial class DataLoggingPreferencesView : TabPanelViewBase
    {
        #region Constructors (1) 

        /// <summary>
        /// Constructor
        /// </summary>
        public DataLoggingPreferencesView()
        {
            // Builds the element tree from this view's XAML; any later constructor code that uses
            // named elements must come after this call.
            InitializeComponent();
        }

        #endregion Constructors 
    }
}
