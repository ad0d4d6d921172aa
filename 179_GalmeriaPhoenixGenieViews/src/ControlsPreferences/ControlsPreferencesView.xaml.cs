/*
 * Code-behind for a WPF view built on TabPanelViewBase; it adds no behaviour of its own beyond
 * loading its XAML layout when constructed.
 */
#region Using Directives

using System.Windows.Controls;

using Galmeria.Phoenix.CommonUI;

#endregion

namespace Galmeria.Phoenix.GenieViews.ControlsPreferences;

/// <summary>
/// Interaction logic for ControlsPreferencesView.xaml
/// </summary>
public partial class ControlsPreferencesView : TabPanelViewBase
{
    #region Constructors (1) 

    /// <summary>
    /// Constructor
    /// </summary>
    public ControlsPreferencesView()
    {
        // Loads this view's XAML markup and builds its element tree; named elements stay unset
        // until this call returns.
        InitializeComponent();
    }

    #endregion Constructors 
}
