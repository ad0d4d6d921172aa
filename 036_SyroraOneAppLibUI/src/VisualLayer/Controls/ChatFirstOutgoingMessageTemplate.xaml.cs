/*
 * Constructs the outgoing first-message chat template by loading its paired XAML markup.
 */
using Microsoft.Maui.Controls;

namespace Syrora.OneApp.Lib.UI.VisualLayer.Controls;

public sealed partial class ChatFirstOutgoingMessageTemplate : DataTemplate
{
    public ChatFirstOutgoingMessageTemplate()
    {
        InitializeComponent();
    }
}
