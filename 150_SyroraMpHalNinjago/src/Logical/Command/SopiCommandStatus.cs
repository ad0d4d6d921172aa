/*
 * Holds status strings: three upper-case status codes, and two combined forms that put an
 * operation name and '#' in front of a code.
 */
using System.Diagnostics.CodeAnalysis;

namespace Syrora.MpHal.Ninjago.Logical.Command
{
    [SuppressMessage("Naming", "CA1707:Identifiers should not contain underscores", Justification = "Reviewed.")]
    internal static class SopiCommandStatus
    {
        public const string SopiWrongSerialNumber = "SOPI_WRONG_SERIAL_NUMBER";
        public const string SopiExclusiveSessionNotStartedForClient = "SOPI_EXCLUSIVE_SESSION_NOT_STARTED_FOR_CLIENT";
        public const string SopiVerifyInstrumentFailNoSessionFound = "SOPI_VERIFY_INSTRUMENT_FAIL_NO_SESSION_FOUND";
        /// <summary>
        /// The concatenation is done at compile time. The value becomes
        /// "session.enter_controlled_state#SOPI_EXCLUSIVE_SESSION_NOT_STARTED_FOR_CLIENT"; the next
        /// line builds its value the same way.
        /// </summary>
        public const string EnterControlledStateSessionNotStarted = "session.enter_controlled_state#"+ SopiExclusiveSessionNotStartedForClient;
        public const string VerifyInstrumentNoSessionFound = "session.verify_instrument#" + SopiVerifyInstrumentFailNoSessionFound;

    }
}
