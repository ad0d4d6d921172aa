/*
 * Constructs the view and builds its markup-declared content through InitializeComponent.
 */
namespace Galmeria.Phoenix.GenieViews.MeasurementModulesPreferences;

public partial class MeasurementModulesPreferencesView
{
    public MeasurementModulesPreferencesView()
    {
        InitializeComponent();
    }
}
