/*
 * Tab panel view whose constructor only builds the layout declared in its XAML, with no code-side
 * logic.
 */
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.TransientNoiseAttenuation;

/// <summary>
/// Interaction logic for TransientNoiseAttenuationOldView.xaml
/// </summary>
public partial class TransientNoiseAttenuationOldView : TabPanelViewBase
{
    public TransientNoiseAttenuationOldView()
    {
        InitializeComponent();
    }
}
