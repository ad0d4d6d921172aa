/*
 * Immutable chat message holding its text, a message type and an optional status line.
 */
using static Syrora.OneApp.Lib.UI.Core.VisualLayer.Chat.ChatMessageType;

namespace Syrora.OneApp.Lib.UI.Core.VisualLayer.Chat;

public sealed class ChatMessage
{
    /// <summary>
    /// Status text defaults to an empty string rather than null.
    /// </summary>
    public ChatMessage(string text, ChatMessageType type, string statusText = "")
    {
        Text = text;
        Type = type;
        StatusText = statusText;
    }

    public string Text { get; }
    public ChatMessageType Type { get; }
    public string StatusText { get; }
}
