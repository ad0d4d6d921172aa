/*
 * Code-behind for a WPF view that adds no logic beyond loading its XAML markup.
 */
using System.Windows.Controls;

using Galmeria.Phoenix.GenieCustomControls;

namespace Galmeria.Phoenix.GenieViews.StatusIndicatorWithInstrumentInfo;

public partial class StatusIndicatorWithInstrumentInfoView
{
    public StatusIndicatorWithInstrumentInfoView()
    {
        // Must run before any element named in the XAML is accessed.
        InitializeComponent();
    }
}
