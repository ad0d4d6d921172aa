/*
 * Reports problems as a Result rather than an exception. A pass has an empty message; a failure
 * has a sentence naming the side and both counts. ValidateSession lets a session without audiogram
 * data pass and otherwise hands the check to ValidateAudiogram.
 */
using System.Linq;

namespace Galmeria.Phoenix.BusinessLogic.Office
{
    /// <summary>
    /// Checks office data before it is converted and stored: the conversion reads each audiogram
    /// value at the index of its frequency, so every audiogram needs as many values as frequencies.
    /// </summary>
    internal static class Validation
    {
        internal sealed class Result
        {
            public Result(bool isValid, string message)
            {
                IsValid = isValid;
                Message = message;
            }

            public bool IsValid { get; }

            public string Message { get; }
        }

        /// <summary>
        /// One valid result is shared by every call; Result has only getters, so sharing it cannot
        /// change it.
        /// </summary>
        private static readonly Result Valid = new Result(true, string.Empty);

        public static Result ValidateAudiogram(OfficeAudiogramData audiogramData)
        {
            if (audiogramData == null)
            {
                return new Result(false, "The audiogram data is missing.");
            }

            if (audiogramData.Audiogram == null)
            {
                return Valid;
            }

            foreach (var side in audiogramData.Audiogram.StrictSides())
            {
                var set = audiogramData.Audiogram.Value(side);
                if (set == null)
                {
                    continue;
                }

                // An audiogram fails when exactly one of its arrays is null, or when both are set
                // with different lengths. && binds before ||, and ?. lets a null audiogram pass
                // the second test. Two null arrays pass. For example, 6 frequencies with 5 values
                // fails with "6 frequencies but 5 values".
                var invalid = new[] { set.ACAudiogram, set.BCAudiogram, set.UCLAudiogram }
                    .FirstOrDefault(audiogram => audiogram != null && (audiogram.Frequencies == null) != (audiogram.Values == null)
                        || audiogram?.Frequencies != null && audiogram.Frequencies.Length != audiogram.Values.Length);
                // The first failing audiogram, checked in AC, BC, UCL order and side by side, ends
                // the whole check.
                if (invalid != null)
                {
                    return new Result(false, $"The {side} audiogram has {invalid.Frequencies?.Length ?? 0} frequencies but {invalid.Values?.Length ?? 0} values.");
                }
            }

            return Valid;
        }

        public static Result ValidateSession(OfficeSessionData sessionData)
        {
            if (sessionData == null)
            {
                return new Result(false, "The session data is missing.");
            }

            // A session may lack audiogram data even though ValidateAudiogram rejects a null
            // argument.
            return sessionData.AudiogramData == null ? Valid : ValidateAudiogram(sessionData.AudiogramData);
        }
    }
}
