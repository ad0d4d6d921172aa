/*
 * Tab panel code-behind deriving from TabPanelViewBase; its constructor only loads the
 * XAML-defined layout.
 */
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.InSituAudiometryPreferences;

/// <summary>
/// Interaction logic for InSituAudiometryPreferencesView.xaml
/// </summary>
public partial class InSituAudiometryPreferencesView : TabPanelViewBase
{
    public InSituAudiometryPreferencesView()
    {
        // Builds the controls declared in the paired XAML before the view is used.
        InitializeComponent();
    }
}
