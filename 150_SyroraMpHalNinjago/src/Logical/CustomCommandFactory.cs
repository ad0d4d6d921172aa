/*
 * Turns a generic IHICommand into a runnable operation. It builds a UtlOperation when the
 * command's codec is "UTL" and an Aurora custom operation otherwise. ToErrorId and ToRetry are
 * handed to those operations as delegates, so status codes reported later are translated back
 * through them. An attached check operation gets ToUndefinedErrorId instead. The factory keeps no
 * state, and each Create call builds new operation objects.
 */
using System;
using System.Linq;

using Syrora.MpHal.MetaxRuntimeModel.CommandMap;
using Syrora.MpHal.Ninjago.Logical.Command;
using Syrora.MpHal.Ninjago.Protocol.Aurora;
using Syrora.MpHal.Ninjago.Protocol.UTL;

namespace Syrora.MpHal.Ninjago.Logical
{
    internal static class CustomCommandFactory
    {
        /// <summary>
        /// Lookup keys in the form command name, '#', status name, matched exactly by the switch at
        /// the end of ToErrorId.
        /// </summary>
        private const string AppCommandsFittingSupportGetStatusEstablishSessionStatusError = "app_commands.fitting_support.get_status_establish_session#STATUS_ERROR";
        private const string AppCommandsFittingSupportEstablishSessionStatusError = "app_commands.fitting_support.establish_session#STATUS_ERROR";
        private const string AppCommandsFittingSupportVerifyInstrumentVerifyFailNoSession = "app_commands.fitting_support.verify_instrument#VERIFY_FAIL_NO_SESSION";
        private const string AppCommandsFittingSupportVerifyInstrumentVerifyFailWrongInstrument = "app_commands.fitting_support.verify_instrument#VERIFY_FAIL_WRONG_INSTRUMENT";

        /// <summary>
        /// Only IInternalHICommand instances can be converted. The return is a hard cast, so it
        /// throws InvalidCastException if the built operation does not implement TResult.
        /// </summary>
        public static TResult Create<TResult>(IHICommand command) where TResult : IOperation
        {
            if (command is not IInternalHICommand auracastCommand)
            {
                throw new InvalidOperationException("Expected aurora command");
            }

            // The codec comparison is exact and case-sensitive, so "utl" takes the Aurora path.
            if (auracastCommand.Codec == "UTL")
            {
                IUtlOperation operationUtl = new UtlOperation(
                    auracastCommand,
                    ToErrorId,
                    ToRetry);

                return (TResult)operationUtl;
            }

            // Status codes are copied into new Protocol.Aurora.CommandStatusCode objects that keep
            // Name, Value and Retry, and failures are mapped through ToErrorId.
            var operation = AuroraOperationFactory.CreateCustom(
                auracastCommand,
                auracastCommand.Name,
                auracastCommand.Codec,
                auracastCommand.ServiceId,
                auracastCommand.OperationCode,
                auracastCommand.Concatenable,
                auracastCommand.CombinedStatus,
                auracastCommand.Combinable,
                auracastCommand.EncodeRequest(),
                auracastCommand.DecodeResponse,
                auracastCommand.ResultLength,
                auracastCommand.MaxConcatenations,
                auracastCommand.StatusCodes.Select(x => new Protocol.Aurora.CommandStatusCode { Name = x.Name, Value = x.Value, Retry = x.Retry }).ToList(),
                ToErrorId);

            var checkCommand = auracastCommand.CheckCommand;
            if (checkCommand != null)
            {
                // The check operation receives the parent operation and reuses the main command's
                // status code list rather than one of its own; all of its errors map to
                // ErrorId.Undefined.
                operation.CheckOperation = AuroraOperationFactory.CreateCheckCustom(
                    operation,
                    checkCommand.OperationCode,
                    checkCommand.Concatenable,
                    checkCommand.EncodeRequest(),
                    checkCommand.DecodeResponse,
                    checkCommand.ResultLength,
                    checkCommand.VerifyResult,
                    checkCommand.MaxConcatenations,
                    auracastCommand.StatusCodes.Select(x => new Protocol.Aurora.CommandStatusCode { Name = x.Name, Value = x.Value, Retry = x.Retry }).ToList(),
                    ToUndefinedErrorId);
            }

            return (TResult)operation;
        }

        /// <summary>
        /// Returns true only when the command name starts with "Auracast." in any casing and the
        /// value is a defined AuracastCommandStatus inside the inclusive range below. Every other
        /// case yields null, not false.
        /// </summary>
        private static bool? ToRetry(string commandName, Protocol.Aurora.CommandStatusCode commandStatusCode)
        {
            if (commandName.StartsWith("Auracast.", StringComparison.InvariantCultureIgnoreCase) && Enum.IsDefined(typeof(AuracastCommandStatus), commandStatusCode.Value))
            {
                var auracastCommandStatus = (AuracastCommandStatus)commandStatusCode.Value;
                // The range relies on the numeric order of AuracastCommandStatus, so any defined
                // member between these two bounds qualifies. ToErrorId uses the same bounds, so
                // inserting members between them changes retry and error mapping together.
                if (auracastCommandStatus >= AuracastCommandStatus.SyncInitiatedToUtlClientAlreadySyncAttempt &&
                    auracastCommandStatus <= AuracastCommandStatus.SyncReleasedToUtlClientConnectWithUsDisabled)
                {
                    return true;
                }
            }

            return null;
        }

        /// <summary>
        /// Checks run in a fixed order and the first match wins: the Auracast range, dfu_server
        /// statuses, ddu statuses, the serial-number status name, two fixed session keys, then the
        /// app_commands keys. Anything else becomes InstrumentOperationFailed.
        /// </summary>
        private static ErrorId ToErrorId(string commandName, Protocol.Aurora.CommandStatusCode commandStatusCode)
        {
            if (commandName.StartsWith("Auracast.", StringComparison.InvariantCultureIgnoreCase) && Enum.IsDefined(typeof(AuracastCommandStatus), commandStatusCode.Value))
            {
                var auracastCommandStatus = (AuracastCommandStatus)commandStatusCode.Value;
                if (auracastCommandStatus >= AuracastCommandStatus.SyncInitiatedToUtlClientAlreadySyncAttempt &&
                    auracastCommandStatus <= AuracastCommandStatus.SyncReleasedToUtlClientConnectWithUsDisabled)
                {
                    return ErrorId.UtlClientError;
                }
            }

            // Unlike the Auracast test, this prefix check is case-sensitive. Once the prefix
            // matches and the value is defined, the switch always returns, so the name-based
            // checks below are never reached; an undefined value falls through to them.
            if (commandName.StartsWith("dfu_server.", StringComparison.InvariantCulture) && Enum.IsDefined(typeof(DeviceUpdateCommandStatus), commandStatusCode.Value))
            {
                switch ((DeviceUpdateCommandStatus)commandStatusCode.Value)
                {
                    case DeviceUpdateCommandStatus.WrongToken:
                        {
                            return ErrorId.WrongUpdateToken;
                        }

                    case DeviceUpdateCommandStatus.SessionExistsOtherClient:
                        {
                            return ErrorId.OpenUpdateSessionRejected;
                        }

                    case DeviceUpdateCommandStatus.AppNotConfirmed:
                    case DeviceUpdateCommandStatus.WrongBootedApplication:
                        {
                            return ErrorId.HiNeedsReboot;
                        }

                    case DeviceUpdateCommandStatus.IllegalManifestAppVersion:
                    case DeviceUpdateCommandStatus.IllegalManifestHwPlatConf:
                    case DeviceUpdateCommandStatus.IllegalManifestWrongHashAlgorithm:
                    case DeviceUpdateCommandStatus.IllegalManifestSignature:
                    case DeviceUpdateCommandStatus.IllegalManifestFwSetup:
                        {
                            return ErrorId.IllegalManifest;
                        }

                    case DeviceUpdateCommandStatus.LowBattery:
                        {
                            return ErrorId.InstrumentBatteryLow;
                        }

                    default:
                        {
                            return ErrorId.InstrumentOperationFailed;
                        }
                }
            }

            // Same pattern as dfu_server: a defined DeviceDataUpdateCommandStatus always ends
            // here, and unlisted values map to InstrumentOperationFailed.
            if (commandName.StartsWith("ddu.", StringComparison.InvariantCulture) && Enum.IsDefined(typeof(DeviceDataUpdateCommandStatus), commandStatusCode.Value))
            {
                switch ((DeviceDataUpdateCommandStatus)commandStatusCode.Value)
                {
                    case DeviceDataUpdateCommandStatus.DduWrongToken:
                        {
                            return ErrorId.WrongUpdateToken;
                        }

                    case DeviceDataUpdateCommandStatus.InvalidSize:
                    case DeviceDataUpdateCommandStatus.InvalidStructure:
                    case DeviceDataUpdateCommandStatus.WrongChecksum:
                    case DeviceDataUpdateCommandStatus.WrongFileName:
                    case DeviceDataUpdateCommandStatus.WrongHashType:
                    case DeviceDataUpdateCommandStatus.WrongVersionField:
                        {
                            return ErrorId.IllegalManifest;
                        }

                    default:
                        {
                            return ErrorId.InstrumentOperationFailed;
                        }
                }
            }

            // Matched by status name alone, for any command name that gets this far.
            if (commandStatusCode.Name == "SOPI_WRONG_SERIAL_NUMBER")
            {
                return ErrorId.InstrumentWrongSerialNumber;
            }

            // Builds the key with invariant formatting. For example, command
            // "app_commands.fitting_support.establish_session" with status "STATUS_ERROR" yields
            // the second constant and maps to EnterLockedFailed below.
            var insignia = FormattableString.Invariant($"{commandName}#{commandStatusCode.Name}");
            if (insignia == "session.enter_controlled_state#SOPI_EXCLUSIVE_SESSION_NOT_STARTED_FOR_CLIENT")
            {
                return ErrorId.EnterLockedFailed;
            }

            if (insignia == "session.verify_instrument#SOPI_VERIFY_INSTRUMENT_FAIL_NO_SESSION_FOUND")
            {
                return ErrorId.InstrumentVerifyFailed;
            }

            // String cases compare ordinally, so a key that differs only in case still falls to
            // InstrumentOperationFailed.
            return insignia switch
            {
                AppCommandsFittingSupportGetStatusEstablishSessionStatusError => ErrorId.EnterLockedFailed,
                AppCommandsFittingSupportEstablishSessionStatusError => ErrorId.EnterLockedFailed,
                AppCommandsFittingSupportVerifyInstrumentVerifyFailNoSession => ErrorId.InstrumentVerifyFailed,
                AppCommandsFittingSupportVerifyInstrumentVerifyFailWrongInstrument => ErrorId.InstrumentWrongSerialNumber,
                _ => ErrorId.InstrumentOperationFailed
            };
        }

        /// <summary>
        /// Ignores both arguments and always returns ErrorId.Undefined; it is the mapper given to
        /// check operations.
        /// </summary>
        private static ErrorId ToUndefinedErrorId(string commandName, Protocol.Aurora.CommandStatusCode commandStatusCode)
        {
            return ErrorId.Undefined;
        }
    }
}
