/*
 * Translates error id strings from detection and upgrade into this module's status enums by
 * dictionary lookup, with a fixed fallback for ids that are not listed.
 */
using System.Collections.Generic;

namespace Galmeria.Phoenix.BusinessLogic.FirmwareUpgradeManager.HIUpgrade
{
    internal static class ErrorCodeConverter
    {
                /// <summary>
                /// Unlisted ids return Default, the same value DetectUnrecoverableError maps to.
                /// Lookups are case-sensitive, and a null id makes TryGetValue throw
                /// ArgumentNullException.
                /// </summary>
                public static DetectionStatus ConvertToDetectErrorCode(string errorId)
        {
            if (!DetectErrorCodeDictionary.TryGetValue(errorId, out var result))
            {
                return DetectionStatus.Default;
            }

            return result;
        }

                /// <summary>
                /// Unlisted ids fall back to Undefined, which is also what InstrumentUndefinedError
                /// maps to.
                /// </summary>
                public static UpgradeError ConvertToUpgradeErrorCode(string errorId)
        {
            if (!UpgradeErrorCodeDictionary.TryGetValue(errorId, out var result))
            {
                return UpgradeError.Undefined;
            }

            return result;
        }

                private static Dictionary<string, DetectionStatus> DetectErrorCodeDictionary { get; } = new Dictionary<string, DetectionStatus>()
        {
            { "DetectUnrecoverableError", DetectionStatus.Default },
            { "MediumUndefinedError", DetectionStatus.Failed },
            { "MediumConnectionTimeout", DetectionStatus.Failed }
        };

                /// <summary>
                /// CommunicationWentWrong and ConnectionLost both map to CommunicationLost.
                /// </summary>
                private static Dictionary<string, UpgradeError> UpgradeErrorCodeDictionary { get; } = new Dictionary<string, UpgradeError>()
        {
            { "InstrumentUndefinedError", UpgradeError.Undefined},
            { "UnexpectedError", UpgradeError.Unexpected},
            { "CommunicationWentWrong", UpgradeError.CommunicationLost },
            { "ConnectionLost", UpgradeError.CommunicationLost },
            { "HIBatteryTooLow", UpgradeError.BatteryLevelTooLow },
            { "MediumUndefinedError", UpgradeError.MediumUndefined }
        };
    }
}
