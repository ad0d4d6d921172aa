using System;
using Galmeria.Phoenix.ApplicationService.UsageLoggingService;
using Galmeria.Phoenix.DataDictionary;

namespace Galmeria.Phoenix.UsageLogging
{
    /// <summary>
    /// Usage logging event for logging button click
    /// </summary>
    /// <seealso cref="Galmeria.Phoenix.ApplicationService.UsageLoggingService.UsageLoggingEventBase" />
    [DataDictionary(Type = "Event", DataSensitivity = Sensitivity.Restricted, Service = "Godzilla")]
    [AutoListedUsageLoggingEvent]
    public sealed class ButtonClickedEvent : UsageLoggingSessionEventBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ButtonClickedEvent"/> class.
        /// </summary>
        /// <param name="sessionId">The session identifier.</param>
        /// <param name="button">The button.</param>
        /// <param name="view">The view.</param>
        /// <param name="extraId">The extra identifier.</param>
        public ButtonClickedEvent(string sessionId, string button, string view, string extraId) : base(sessionId)
        {
            // All three strings are stored unchecked, and null or empty values pass straight into
            // the event. ExtraId is the field that tells apart buttons that share the same Button
            // and View values.
            this.Button = button;
            this.View = view;
            this.ExtraId = extraId;
        }

        /// <summary>Gets the button.</summary>
        /// <value>The button.</value>
        [DataDictionary(ValidFrom = "21.2")]
        public string Button { get; }

        /// <summary>Gets the view.</summary>
        /// <value>The view.</value>
        [DataDictionary(ValidFrom = "21.2")]
        public string View { get; }

        /// <summary>Gets the extra identifier.</summary>
        /// <value>The extra identifier.</value>
        [DataDictionary(ValidFrom = "21.2", Comment = "Extra information which could allow to unambiguously identify the button in the UI")]
        public string ExtraId { get; }

        /// <summary>
        /// Gets the version of the event.
        /// </summary>
        /// <value>
        /// The event version.
        /// </value>
        [DataDictionary(ValidFrom = "21.2", Description = "Event version")]
        public override Version EventVersion => new Version(1, 0, 0, 0);
    }
}
