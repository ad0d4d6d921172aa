namespace Syrora.MpHal.HIConnectionManager
{
    /// <summary>
    /// Defines the list of error Ids that returns as error in the detect event callback/>.
    /// </summary>
    public enum ErrorId
    {
        /// <summary>
        /// Represents an undefined error.
        /// </summary>
        Undefined = 0,

        /// <summary>
        /// Represents a medium error.
        /// </summary>
        MediumError = 1,
    }
}
