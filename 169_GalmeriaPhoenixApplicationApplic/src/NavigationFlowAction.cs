namespace Galmeria.Phoenix.Application.ApplicationCore
{


    /// <summary>
    /// Represents a guard action for the <see cref="INavigationFlowController"/>.
    /// </summary>
    public class NavigationFlowAction
    {
        /// <summary>
        /// Gets or sets the name of the action command.
        /// </summary>
        /// <value>
        /// The name of the action command.
        /// </value>
        public string ActionName { get; set; }
        /// <summary>
        /// Gets or sets the id of the guard.
        /// </summary>
        /// <value>
        /// The id of the guard.
        /// </value>
        public string GuardId { get; set; }
        /// <summary>
        /// Gives readable text for logs; the guard part is left out when GuardId is null or empty,
        /// e.g. "Action: Save".
        /// </summary>
        public override string ToString()
        {
            if (string.IsNullOrEmpty(GuardId))
            {
                return $"Action: {ActionName}";
            }

            return $"Action: {ActionName} Guard: {GuardId}";
        }
    }

}
