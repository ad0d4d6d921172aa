using System;
using System.Windows.Input;

namespace Galmeria.Phoenix.CommonUI
{
    /// <summary>
    /// A command shown as a tile: a header and a description (resource keys, resolved for the current language) and
    /// the command that closes the tile.
    /// </summary>
    public class TileCommand : HierarchicalUICommand
    {
        public TileCommand()
        {
        }

        public TileCommand(ICommand command, Lazy<IEventAggregator> eventAggregator) : base(command, eventAggregator)
        {
        }

        public string TileHeaderKey
        {
            get => GetBackingValue<string>();
            set
            {
                SetBackingValue(value);
                RaisePropertyChanged(nameof(TileHeader));
            }
        }

        public string TileDescriptionKey
        {
            get => GetBackingValue<string>();
            set
            {
                SetBackingValue(value);
                RaisePropertyChanged(nameof(TileDescription));
            }
        }

        [LanguageChangeAware]
        public string TileHeader => string.IsNullOrEmpty(TileHeaderKey) ? string.Empty : TileHeaderKey.GetString();

        [LanguageChangeAware]
        public string TileDescription => string.IsNullOrEmpty(TileDescriptionKey) ? string.Empty : TileDescriptionKey.GetString();

        public IUICommand CloseCommand
        {
            get => GetBackingValue<IUICommand>();
            set => SetBackingValue(value);
        }
    }

    /// <summary>
    /// One notification of the notification center: the sides it concerns and whether it is shown.
    /// </summary>
    public class NotificationTileCommand : TileCommand
    {
        public NotificationTileCommand()
        {
        }

        public NotificationTileCommand(ICommand command, Lazy<IEventAggregator> eventAggregator) : base(command, eventAggregator)
        {
        }

        public Sideable<bool> Side
        {
            get => GetBackingValue<Sideable<bool>>();
            set => SetBackingValue(value);
        }

        public bool Visible
        {
            get => GetBackingValue<bool>();
            set => SetBackingValue(value);
        }

        /// <summary>
        /// The timers the notification center runs for this notification (174's NotificationCenterCommandsBase): the delay
        /// before it is shown, and how long it stays shown; null when none runs.
        /// </summary>
        public Support.ITimer OpeningTimer { get; set; }

        public Support.ITimer ClosingTimer { get; set; }
    }
}
