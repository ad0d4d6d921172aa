/*
 * Constructs the outgoing chat message template from its paired XAML markup.
 */
using Microsoft.Maui.Controls;

namespace Syrora.OneApp.Lib.UI.VisualLayer.Controls;

public sealed partial class ChatOutgoingMessageTemplate : DataTemplate
{
    public ChatOutgoingMessageTemplate()
    {
        InitializeComponent();
    }
}
