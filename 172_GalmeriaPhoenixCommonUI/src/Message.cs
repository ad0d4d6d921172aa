using System;

namespace Galmeria.Phoenix.CommonUI
{
    /// <summary>
    /// One line of a message text (instructions, advice, disclaimers): a <see cref="UIDataItem"/> with its
    /// <see cref="Level"/> (see <see cref="MessageLevel"/>: 1 for a paragraph, 2 for a point under it) and, for a
    /// line that is a link, the <see cref="Command"/> it runs.
    /// </summary>
    public class Message : UIDataItem
    {
        public Message()
        {
        }

        public Message(Action execute)
        {
            Command = new UICommand(execute);
        }

        public int Level
        {
            get => GetBackingValue<int>();
            set => SetBackingValue(value);
        }

        public IUICommand Command
        {
            get => GetBackingValue<IUICommand>();
            set => SetBackingValue(value);
        }

        public bool IsLink => Command != null;

        /// <summary>
        /// An empty line between message lines (179's TelririaProgrammerStepViewModel separates its lines with it).
        /// </summary>
        public static Message Empty => new Message { Label = string.Empty };

        /// <summary>
        /// The level names 179's TransferSettingsCommunicationErrorViewModel gives its lines (an error line: the alert level).
        /// </summary>
        public static class LogLevel
        {
            public const int Error = MessageLevel.Alert;
        }
    }

    /// <summary>
    /// The levels of <see cref="Message.Level"/> the views use by name.
    /// </summary>
    public static class MessageLevel
    {
        public const int Message = 0;
        public const int Advice = 1;
        public const int Info = 2;
        public const int Information = Info;
        public const int Alert = 3;
    }
}
