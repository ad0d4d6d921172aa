/*
 * Dialog code-behind deriving from PhoenixSideableDialog; its constructor just loads the
 * XAML-defined content.
 */
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.Preferences;

public partial class PreferencesOldView : PhoenixSideableDialog
{
    public PreferencesOldView()
    {
        InitializeComponent();
    }
}
