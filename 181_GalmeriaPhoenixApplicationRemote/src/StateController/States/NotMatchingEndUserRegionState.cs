namespace Galmeria.Phoenix.Application.RemoteAssistance.StateController.States
{
    /// <summary>
    /// This class is a state that shows our end user is not matching.
    /// </summary>
    public class NotMatchingEndUserRegionState : RemoteAssistanceStateBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="NotMatchingEndUserRegionState"/> class.
        /// </summary>
        /// <param name="sessionContext">The remote assistance session context.</param>
        /// <param name="missingRegion">If the reason of not matching is missing region.</param>
        public NotMatchingEndUserRegionState(RemoteAssistanceSessionContext sessionContext, bool missingRegion)
        {
            // This flag tells a missing end-user region apart from a region that does not match.
            MissingRegion = missingRegion;
            // The context is not checked for null here, unlike the other session states.
            this.SessionContext = sessionContext;
        }

        /// <summary>
        /// Gets or sets wether end user has missing region or not.
        /// </summary>
        public bool MissingRegion { get; set; }

        /// <summary>
        /// Gets the remote assistance session context.
        /// </summary>
        public RemoteAssistanceSessionContext SessionContext { get; }

        /// <inheritdoc />
        public override string ToString()
        {
            // The MissingRegion flag is not part of this text.
            return $"{nameof(NotMatchingEndUserRegionState)}: [{nameof(this.SessionContext)}: {this.SessionContext}]";
        }
    }
}
