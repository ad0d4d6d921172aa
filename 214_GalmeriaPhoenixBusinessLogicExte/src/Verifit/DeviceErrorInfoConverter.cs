/*
 * Maps device execution results onto device error types and packs an error type with its details
 * into an XML string. ToDeviceErrorType folds several results into one type and sends any result
 * it does not list to Unknown. Create adds two flags that depend only on the type, whether a retry
 * is offered and whether the flow may continue, and serializes the whole as a DeviceErrorInfo.
 */
using Phoenix.Serialize;
using Galmeria.Phoenix.HardwareAbstraction.ClfsDeviceManager;

namespace Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.Verifit
{
    static class DeviceErrorInfoConverter
    {
        /// <summary>
        /// The details message passes through unchanged; only the two flags are derived from the
        /// type.
        /// </summary>
        public static string Create(DeviceErrorType deviceErrorType, string executionResultErrorDetails)
        {
            return new DeviceErrorInfo()
            {
                DeviceErrorType = deviceErrorType,
                DetailsMessage = executionResultErrorDetails,
                CanRetry = CanErrorRetry(deviceErrorType),
                CanContinue = CanContinueOnError(deviceErrorType)
            }.ToXmlString();
        }

        /// <summary>
        /// Continuing is refused for the eight listed types and allowed for every other type,
        /// including the overloads, hardware failure and missing file permission.
        /// </summary>
        private static bool CanContinueOnError(DeviceErrorType deviceErrorType)
        {
            if (deviceErrorType == DeviceErrorType.Unknown ||
                deviceErrorType == DeviceErrorType.Busy ||
                deviceErrorType == DeviceErrorType.VerificationFailed ||
                deviceErrorType == DeviceErrorType.ResultSaveToFileDiskFull ||
                deviceErrorType == DeviceErrorType.Old2cc2BoxDevice ||
                deviceErrorType == DeviceErrorType.DeviceConnectionLost ||
                deviceErrorType == DeviceErrorType.WrongCouplingDevice ||
                deviceErrorType == DeviceErrorType.NotCompliant)
            {
                return false;
            }

            return true;
        }

        private static bool CanErrorRetry(DeviceErrorType deviceErrorType)
        {
            // Retry is offered for eleven types and refused for the rest. Every type that blocks
            // continuing allows retry, while ResultSaveToFileFailed, Param and TestToneTriggered
            // allow both. Example: HardwareOverload gives no retry but can continue.
            switch (deviceErrorType)
            {
                case DeviceErrorType.Unknown:
                case DeviceErrorType.Busy:
                case DeviceErrorType.VerificationFailed:
                case DeviceErrorType.ResultSaveToFileFailed:
                case DeviceErrorType.Param:
                case DeviceErrorType.ResultSaveToFileDiskFull:
                case DeviceErrorType.Old2cc2BoxDevice:
                case DeviceErrorType.DeviceConnectionLost:
                case DeviceErrorType.WrongCouplingDevice:
                case DeviceErrorType.TestToneTriggered:
                case DeviceErrorType.NotCompliant:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Device busy, interface and Bluetooth errors all become Busy. Any value not listed
        /// becomes Unknown, which then blocks continuing and allows retry.
        /// </summary>
        public static DeviceErrorType ToDeviceErrorType(ExecutionResultValue executionResult) =>
            executionResult switch
            {
                ExecutionResultValue.ERR_DEVICE_BUSY or ExecutionResultValue.ERR_INTERFACE or ExecutionResultValue.ERR_BLUETOOTH
                    => DeviceErrorType.Busy,
                ExecutionResultValue.ERR_PARAM => DeviceErrorType.Param,
                ExecutionResultValue.ERR_VERIFICATION => DeviceErrorType.VerificationFailed,
                ExecutionResultValue.ERR_FILE => DeviceErrorType.ResultSaveToFileFailed,
                ExecutionResultValue.ERR_FILE_ACCESS => DeviceErrorType.ResultSaveToFileNoPermission,
                ExecutionResultValue.ERR_FILE_DISKFULL => DeviceErrorType.ResultSaveToFileDiskFull,
                ExecutionResultValue.ERR_CLFS_2_2CC_INSTRUMENT => DeviceErrorType.Old2cc2BoxDevice,
                ExecutionResultValue.ERR_CLFS_WRONG_COUPLING => DeviceErrorType.WrongCouplingDevice,
                ExecutionResultValue.ERR_BOBII_CONTACT_LOST => DeviceErrorType.DeviceConnectionLost,
                ExecutionResultValue.ERR_HARDWARE_FAILURE => DeviceErrorType.HardwareFailure,
                ExecutionResultValue.ERR_HARDWARE_OVERLOAD => DeviceErrorType.HardwareOverload,
                ExecutionResultValue.ERR_CLFS_LIGHT_OVERLOAD => DeviceErrorType.LightOverload,
                ExecutionResultValue.ERR_CLFS_NOISE_OVERLOAD => DeviceErrorType.NoiseOverload,
                ExecutionResultValue.ERR_CLFS_OUTPUT_OVERLOAD => DeviceErrorType.OutputOverload,
                ExecutionResultValue.ERR_RECD_MIC_OVERLOAD => DeviceErrorType.RECDMicOverload,
                ExecutionResultValue.ERR_RECD_REF_OVERLOAD => DeviceErrorType.RECDReferenceOverload, 
                ExecutionResultValue.ERR_HEADPHONE_MISSING => DeviceErrorType.MissingHeadphone, 
                ExecutionResultValue.ERR_TEST_TONE_TRIGGERED => DeviceErrorType.TestToneTriggered,
                ExecutionResultValue.ERR_INSTRUMENT_NOT_COMPLIANT => DeviceErrorType.NotCompliant,
                _ => DeviceErrorType.Unknown,
            };
    }
}
