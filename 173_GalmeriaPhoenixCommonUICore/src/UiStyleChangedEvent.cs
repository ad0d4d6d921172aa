namespace Galmeria.Phoenix.CommonUI.Core
{
    using Galmeria.Phoenix.Application.ApplicationCore;

    /// <summary>
    /// Published when the visual style changes, with previous and current style identifiers.
    /// </summary>
    public class UiStyleChangedEvent : PhoenixEvent<UiStyleChangedEvent>
    {
        /// <summary>
        /// Gets or sets the current style.
        /// </summary>
        /// <value>
        /// The current style.
        /// </value>
        public string CurrentStyle { get; set; }
        public string PreviousStyle { get; set; }

        public UiStyleChangedEvent()
        {
        }

        /// <summary>
        /// Argument order is previous then current, matching the locale change event.
        /// </summary>
        public UiStyleChangedEvent(string previousStyleId, string currentStyleId)
        {
            this.PreviousStyle = previousStyleId;
            this.CurrentStyle = currentStyleId;
        }
    }
}
