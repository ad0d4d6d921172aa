/*
 * Code-behind for a WPF view derived from TabPanelViewBase; its constructor loads the XAML layout,
 * and all content and bindings come from that markup.
 */
#region Using Directives

using System.Windows.Controls;

using Galmeria.Phoenix.CommonUI;

#endregion

namespace Galmeria.Phoenix.GenieViews.DefaultRationalePreferences;

/// <summary>
/// Interaction logic for DefaultRationalePreferencesView.xaml
/// </summary>
public partial class DefaultRationalePreferencesView : TabPanelViewBase
{
    #region Constructors (1) 

    /// <summary>
    /// Constructor
    /// </summary>
    public DefaultRationalePreferencesView()
    {
        // Loads and connects this view's XAML elements; any constructor code that uses named
        // elements must come after this call.
        InitializeComponent();
    }

    #endregion Constructors 
}
