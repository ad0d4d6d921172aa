/*
 * Constructs the incoming first-message chat template by loading its paired XAML markup.
 */
using Microsoft.Maui.Controls;

namespace Syrora.OneApp.Lib.UI.VisualLayer.Controls;

public sealed partial class ChatFirstIncomingMessageTemplate : DataTemplate
{
    public ChatFirstIncomingMessageTemplate()
    {
        InitializeComponent();
    }
}
