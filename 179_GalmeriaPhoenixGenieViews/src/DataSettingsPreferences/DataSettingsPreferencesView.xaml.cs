/*
 * Code-behind for a WPF view derived from TabPanelViewBase; it adds no logic and only loads its
 * XAML layout on construction.
 */
#region Using Directives

using System.Windows.Controls;

using Galmeria.Phoenix.CommonUI;

#endregion

namespace Galmeria.Phoenix.GenieViews.DataSettingsPreferences;

/// <summary>
/// Interaction logic for DataSettingsPreferencesView.xaml
/// </summary>
public partial class DataSettingsPreferencesView : TabPanelViewBase
{
    #region Constructors (1) 

    /// <summary>
    /// Constructor
    /// </summary>
    public DataSettingsPreferencesView()
    {
        // Builds this view's element tree from its XAML; code that reads named elements must run
        // after this call, or those fields are unset.
        InitializeComponent();
    }

    #endregion Constructors 
}
