/*
 * WPF code-behind for a tab panel view whose only logic is building its XAML-declared content when
 * constructed.
 */
using System.Windows.Controls;
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.ConfigurePediatricsPreferences;

/// <summary>
/// Interaction logic for PediatricGeneralSettingsPreferencesView.xaml
/// </summary>
public partial class PediatricGeneralSettingsPreferencesView : TabPanelViewBase
{
    public PediatricGeneralSettingsPreferencesView()
    {
        // Loads the compiled XAML markup; without this call the view would show none of its
        // declared content.
        InitializeComponent();
    }
}
