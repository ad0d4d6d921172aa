using Galmeria.Phoenix.BusinessLogic;

namespace Galmeria.Phoenix.BusinessLogic.SessionManager
{
    /// <summary>
    /// Holds an ACT value and its source
    /// </summary>
    public class ActWrapper
    {
        /// <summary>
        /// The ACT data with values.
        /// </summary>
        public AudibleContrastThresholdData Act { get; set; }

        /// <summary>
        /// Carries over the method the previous session used.
        /// </summary>
        public PersonalizationMethod PreviousSessionPersonalizationMethod { get; set; }

        /// <summary>
        /// Where the ACT (or part of it) comes from
        /// </summary>
        public ActSource Source { get; set; }

        /// <summary>
        /// Whether an actual ActValue has been set
        /// </summary>
        public bool HasActValue()
        {
            // False when Act is null or when Act exists but its ActValue is unset, so a wrapper
            // holding only source or method data does not count as having a value.
            return Act?.ActValue != null;
        }
    }
}
