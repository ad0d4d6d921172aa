/*
 * Tab panel view with no logic of its own; construction loads the element tree defined in its
 * XAML.
 */
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.TransientNoiseAttenuation;

/// <summary>
/// Interaction logic for TransientNoiseAttenuationView.xaml
/// </summary>
public partial class TransientNoiseAttenuationView : TabPanelViewBase
{
    public TransientNoiseAttenuationView()
    {
        InitializeComponent();
    }
}
