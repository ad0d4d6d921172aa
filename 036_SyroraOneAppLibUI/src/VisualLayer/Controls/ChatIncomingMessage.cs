/*
 * A Border-based control whose content and properties come from its XAML, compiled at build time.
 */
using Microsoft.Maui.Controls;
using Syrora.OneApp.Lib.UI.Core.VisualLayer.Chat;
using Microsoft.Maui.Controls.Shapes;

namespace Syrora.OneApp.Lib.UI.VisualLayer.Controls;

[XamlCompilation(XamlCompilationOptions.Compile)]
public sealed partial class ChatIncomingMessage : Border
{
    public ChatIncomingMessage()
    {
        // Applies the XAML markup; without this call the control gets none of it.
        InitializeComponent();
    }
}
