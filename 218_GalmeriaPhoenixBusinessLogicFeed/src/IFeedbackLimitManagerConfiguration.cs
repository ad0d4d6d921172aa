using Galmeria.Phoenix.BusinessLogic.TrimmerEngine;

namespace Galmeria.Phoenix.BusinessLogic.FeedbackLimitManager
{
    /// <summary>
    /// Configuration of the feedback limit handling.
    /// </summary>
    public interface IFeedbackLimitManagerConfiguration
    {
        /// <summary>
        /// Locator to the vector setting from where the gain limit for measurement is read.
        /// This is clinic product configured.
        /// </summary>
        string LimitSourceLocator { get; }

        /// <summary>
        /// Locator to the vector setting from where the gain limit for measurement is read per side.
        /// This is clinic product configured.
        /// </summary>
        Sideable<TrimmerLocator> SidesLimitSourceLocator { get; }

        /// <summary>
        /// Locator to the double setting from where HI device applications user can do AP FT run.
        /// This is clinic product configured.
        /// </summary>
        string LimitActionHiLocator { get; }

        /// <summary>
        /// Locator to the double setting from where programming can do AP FT run.
        /// This is clinic product configured.
        /// </summary>
        string LimitActionProgramLocator { get; }

        /// <summary>
        /// Locator to the vector setting to where the gain limit will be saved from measurement.
        /// This is clinic product configured.
        /// </summary>
        string GainLimitProdRegLocator { get; }

        /// <summary>
        /// Gets behavior where the trimmed setting is considered as original limit when user press the LimitReduce.
        /// In this case where the trimmed setting is considered as limit user wants to reduce or when
        /// user wants to remove limit.
        /// </summary>
        bool TreatTrimmedAsOriginalForReduce { get; }

        /// <summary>
        /// Gets behavior where the trimmed setting is considered as original limit when user press the LimitDiscard.
        /// In this case where the trimmed setting is considered as limit user wants to discard.
        /// </summary>
        bool TreatTrimmedAsOriginalForDiscard { get; }

        /// <summary>
        /// Gets a flag to disable program trimming
        /// </summary>
        bool DisableTrim { get; }

        /// <summary>
        /// Gets a flag to disable the discard function
        /// </summary>
        bool DisableDiscardMeasurement { get; }
    }
}
