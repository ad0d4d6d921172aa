/*
 * Code-behind for a WPF view derived from TabPanelViewBase; the constructor only loads its XAML
 * layout and adds no further logic.
 */
#region Using Directives

using System.Windows.Controls;

using Galmeria.Phoenix.CommonUI;

#endregion

namespace Galmeria.Phoenix.GenieViews.DataSettingsPreferences;

/// <summary>
/// Interaction logic for DataSettingsPreferencesOldView.xaml
/// </summary>
public partial class DataSettingsPreferencesOldView : TabPanelViewBase
{
    #region Constructors (1) 

    /// <summary>
    /// Constructor
    /// </summary>
    public DataSettingsPreferencesOldView()
    {
        // Loads this view's XAML markup; before it runs, the view has no child elements and named
        // element fields are unset.
        InitializeComponent();
    }

    #endregion Constructors 
}
