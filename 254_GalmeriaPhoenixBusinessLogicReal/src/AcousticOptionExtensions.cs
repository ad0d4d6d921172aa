using System.Linq;

namespace Galmeria.Phoenix.BusinessLogic.RealEarEngine
{
    /// <summary>
    /// Extension class for acoustic option(s)
    /// </summary>
    public static class AcousticOptionExtensions
    {
        /// <summary>
        /// Gets acoustic option based on acoustic type.
        /// </summary>
        /// <param name="acousticOptions">Acoustic options.</param>
        /// <param name="defaultAcousticOption">Default value if no value is found.</param>
        /// <param name="acousticType">Acoustic type.</param>
        /// <returns>Acoustic option value.</returns>
        public static string GetAcousticOption(
            this AcousticOption[] acousticOptions,
            AcousticType acousticType,
            string defaultAcousticOption)
        {
            // A null array or no matching entry both yield null; only the first match counts when
            // several share the type, and an entry whose Value is null also falls through to the
            // default.
            string value = acousticOptions?.Where(a => a.AcousticType == acousticType)?.FirstOrDefault()?.Value;
            if (value == null)
            {
                // The default may itself be null, in which case null is returned.
                value = defaultAcousticOption;
            }

            return value;
        }
    }
}
