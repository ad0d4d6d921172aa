using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.Preferences;

/// <summary>
///     Interaction logic for PreferencesView.xaml
/// </summary>
public partial class PreferencesView : PhoenixSideableDialog
{
    /// <summary>
    /// InitializeComponent must run first so the XAML layout exists before bindings attach.
    /// </summary>
    public PreferencesView()
    {
        InitializeComponent();
    }
}
