using System.Collections.Generic;

namespace Syrora.MpHal.MediumService
{
    /// <summary>
    ///     Implemented by clients using medium detection functionality.
    /// </summary>
    public interface IMediumDetectionCallbackHandler
    {
        /// <summary>
        ///     Called when a medium is detected. When a medium is detected, mediums of a lower priority are forgotten, i.e.
        ///     no further callbacks based on these mediums will be raised.
        /// </summary>
        /// <param name="name">Name of the medium</param>
        /// <param name="mediumType">A string containing the type of the medium, e.g. Noahlink Wireless</param>
        /// <param name="supportsWirelessProgramming"></param>
        /// <param name="supportsWiredProgramming"></param>
        /// <param name="connectionString">A string containing medium connection information for use with "openMedium"</param>
        /// <param name="mediumProperties">see <see cref="ProgrammingMedium.MediumProperties"/></param>
        void MediumDetected(string name, string mediumType,
            bool supportsWirelessProgramming,
            bool supportsWiredProgramming,
            string connectionString,
            IDictionary<string, string> mediumProperties );

        /// <summary>
        ///     Called when the status of the medium detection has been changed.
        /// </summary>
        /// <param name="status">The medium detect status</param>
        void DetectStatusChanged(MediumDetectStatus status);

        /// <summary>
        ///     Called when a medium error is detected.
        /// </summary>
        /// <param name="errorId">See <see cref="ErrorId" /></param>
        /// <param name="message">Error message</param>
        /// <remarks>When additional context is required, the medium should pass all required info in the message.</remarks>
        void DetectError(string errorId, string message);
    }
}
