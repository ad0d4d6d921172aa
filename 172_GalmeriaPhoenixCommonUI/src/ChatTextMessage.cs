using Galmeria.Phoenix.CommonUI.Core;

namespace Galmeria.Phoenix.CommonUI
{
    /// <summary>
    /// One message of a text chat as the chat view shows it: its text and direction, whether the other side has
    /// confirmed it and whether it closes a group of messages in the same direction.
    /// </summary>
    public class ChatTextMessage : NotifyPropertyChanged
    {
        public ChatTextMessage(string text, bool isOutgoingMessage)
        {
            Text = text;
            IsOutgoingMessage = isOutgoingMessage;
        }

        public string Text { get; }

        public bool IsOutgoingMessage { get; }

        public bool IsDelivered
        {
            get => GetBackingValue<bool>();
            set => SetBackingValue(value);
        }

        public bool IsLastMessageInGroup
        {
            get => GetBackingValue<bool>();
            set => SetBackingValue(value);
        }
    }
}
