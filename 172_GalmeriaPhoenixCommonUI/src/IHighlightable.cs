using System;

namespace Galmeria.Phoenix.CommonUI
{
    /// <summary>
    /// Items that can be highlighted or dimmed while another item is selected.
    /// </summary>
    public interface IHighlightable
    {
        /// <summary>
        /// Enables/Disables highlighting. When true, the item will be highlightable/dimmable while selecting another one, otherwise will just ignore the highlight events.
        /// </summary>
        bool IsHighlightingEnabled { get; set; }

        /// <summary>
        /// Indicates if the item has been highlighted and is not dimmed, i.e. is an item of interest for the user at the moment.
        /// </summary>
        bool IsHighlighted { get; set; }

        /// <summary>
        /// Indicates if the item has been dimmed, i.e. is an item that is not of interest for the user.
        /// </summary>
        bool IsDimmed { get; set; }

        /// <summary>
        /// Indicates to others the change on the Highlighted property.
        /// </summary>
        event EventHandler<EventArgs<bool>> HighlightedChanged;
    }
}
