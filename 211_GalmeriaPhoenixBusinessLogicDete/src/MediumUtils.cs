/*
 * Static helpers that turn hardware-layer identifiers into domain values: error ID strings into
 * CommunicationErrorCode, and wired port strings into a side.
 */
namespace Galmeria.Phoenix.BusinessLogic.DetectConnectManager
{
    using System.Collections.Generic;

    public static class MediumUtils
    {
        /// <summary>
        /// Several IDs share one code. For example, "CommunicationWentWrong" and "ConnectionLost"
        /// both map to CommunicationFailure, and four instrument IDs map to InstrumentError. Keys
        /// use the default case-sensitive string comparison.
        /// </summary>
        private static readonly Dictionary<string, CommunicationErrorCode> ErrorCodeDictionary
            = new()
            {
                { "UnexpectedError", CommunicationErrorCode.InternalError },
                { "CommunicationWentWrong", CommunicationErrorCode.CommunicationFailure },
                { "ConnectionLost", CommunicationErrorCode.CommunicationFailure },
                { "CRCErrorInInstrument", CommunicationErrorCode.InstrumentError },
                { "InstrumentBootFailure", CommunicationErrorCode.InstrumentError },
                { "InstrumentSecurityCheckFailure", CommunicationErrorCode.InstrumentError },
                { "InstrumentInCharger", CommunicationErrorCode.InstrumentError },
                { "HIBatteryTooLow", CommunicationErrorCode.BatteryFailure },
                { "InstrumentVerifyFailed", CommunicationErrorCode.DetectError },
                { "MediumUndefinedError", CommunicationErrorCode.MediumError },
                { "MediumOutdatedDriver", CommunicationErrorCode.MediumError },
                { "MediumNotAccessible", CommunicationErrorCode.ConnectError },
                { "AlretraMediumBondingError", CommunicationErrorCode.WirelessBondError },
                { "MissingReleasePackage", CommunicationErrorCode.MissingReleasePackage },
                { "MediumConnectionKeyError", CommunicationErrorCode.MediumConnectionKeyError },
                { "MediumConnectionTimeout", CommunicationErrorCode.MediumConnectionTimeout },
                { "MediumConnectionCancelled", CommunicationErrorCode.MediumConnectionCancelled },
                { "RemoteMediumDisconnected", CommunicationErrorCode.RemoteMediumDisconnected },
                { "RemoteMediumBluetoothOff", CommunicationErrorCode.RemoteMediumBluetoothOff },
            };

        /// <summary>
        /// Get the error code from the error identifier
        /// </summary>
        /// <param name="errorId">error identifier</param>
        /// <returns>The error code.</returns>
        public static CommunicationErrorCode ErrorIdToErrorCode(string errorId)
        {
            if (ErrorCodeDictionary.TryGetValue(errorId, out CommunicationErrorCode result))
            {
                return result;
            }

            // Any unknown ID returns Ok, so callers cannot tell an unrecognised error from
            // success. A null errorId makes TryGetValue throw ArgumentNullException.
            return CommunicationErrorCode.Ok;
        }

        /// <summary>
        /// Only the exact strings "0" (Left) and "1" (Right) map to a side. Anything else, such as
        /// "00", " 1" or "2", returns null.
        /// </summary>
        public static StrictSide? WiredMediumPortToSide(this string port)
        {
            switch (port)
            {
                case "0":
                    return StrictSide.Left;
                case "1":
                    return StrictSide.Right;
                default:
                    return null;
            }
        }
    }
}
