using Galmeria.Phoenix.BusinessLogic;

namespace Galmeria.Phoenix.CommonUI.Support
{
    /// <summary>
    /// A service that contains an information about custom slot labels.
    /// </summary>
    public interface ICustomLabels
    {
        /// <summary>
        /// Updates default custom labels in session.
        /// </summary>
        /// <param name="sessionId">Session id.</param>
        void UpdateDefaultCustomLabels(string sessionId);

        /// <summary>
        /// Sets custom label to the specific program slot.
        /// </summary>
        /// <param name="programSlot">program slot (from 1 to 4) .</param>
        /// <param name="label">label string.</param>
        /// <param name="comment">custom comment.</param>
        /// <param name="additionalExplanation">comment.</param>
        void SetCustomLabel(ProgramSlot programSlot, string label, string comment = null, string additionalExplanation = null);

        /// <summary>
        /// Gets custom labels for particular locale
        /// </summary>
        /// <param name="locale">locale</param>
        /// <returns>custom labels for particular locale</returns>
        SlotDescription[] GetCustomLabelsForLocale(string locale);
    }
}
