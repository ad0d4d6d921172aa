namespace Syrora.OneApp.Lib.UI.VisualLayer.Controls;

/// <summary>
///     Control used to show an incoming chat message from either the user or the assistant
/// </summary>
public partial class ChatIncomingMessage
{
    /// <summary>
    /// Initializes a new instance of the <see cref="ChatIncomingMessage"/> class.
    /// </summary>
    public ChatIncomingMessage()
    {
        // Builds the elements declared in the companion XAML, which must exist before any of them
        // are used.
        InitializeComponent();
    }
}
