/*
 * Dialog view whose constructor only builds the layout declared in its XAML.
 */
using System.Windows;
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.ProgramManager;

public partial class ProgramConfigurationView : PhoenixDialogBase
{
    public ProgramConfigurationView()
    {
        // Loads the XAML layout, so named elements exist only after this call.
        InitializeComponent();
    }
}
