/*
 * Builds debug log text describing HI commands before and after they run, and does nothing unless
 * a logger is given and debug output is enabled. Both public entry points split the operations
 * into Aurora commands, taken from OperationCustom, and UTL operations. Start logging records
 * input parameters, and end logging records status codes and output parameters. For event
 * subscriptions, end logging can also name the subscribed events, using the service map and
 * factory passed in. Parameter values are formatted by type: byte arrays from the detect_info
 * commands are decoded from CBOR into JSON, and other byte arrays are written as hex.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Serialization;
using Syrora.MpHal.LoggingInterface;
using Syrora.MpHal.MetaxRuntimeModel.Cbor;
using Syrora.MpHal.MetaxRuntimeModel.CommandMap;
using Syrora.MpHal.Ninjago.Logical;
using Syrora.MpHal.Ninjago.Protocol.Aurora;
using Syrora.MpHal.Ninjago.Protocol.UTL;

namespace Syrora.MpHal.Ninjago.Logging
{
    internal static class OperationsLogger
    {
        /// <summary>
        /// Used only for decoded CBOR. Relaxed escaping keeps non-ASCII and HTML-sensitive
        /// characters literal, null members are dropped, and the output stays on one line so it
        /// fits a single log entry.
        /// </summary>
        private static readonly JsonSerializerOptions serializerOptions = new JsonSerializerOptions()
        {
            Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping,
            DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull,
            WriteIndented = false
        };

        /// <summary>
        /// Intended to be called before execution, paired with LogOperationsEnd afterwards. Each
        /// group of operations is logged only when it is non-empty, so a batch with no UTL
        /// operations produces no UTL entry.
        /// </summary>
        public static void LogOperationsStart(ILogger logger, string port, params IOperation[] operations)
        {
            if (logger is not null && logger.IsDebugEnabled)
            {
                IHICommand[] auroraCommands = operations.OfType<OperationCustom>().Select(c => c.ParentHiCommand).ToArray();

                if (auroraCommands.Any())
                {
                    LogInputAuroraCommands(auroraCommands, logger);
                }

                IUtlOperation[] utlOperations = operations.OfType<IUtlOperation>().ToArray();

                if (utlOperations.Any())
                {
                    LogInputUtlOperations(utlOperations, logger, port);
                }
            }
        }

        private static void LogInputUtlOperations(IUtlOperation[] operations, ILogger logger, string port)
        {
            // Counts only operations matched by the switch, so UTL operations of any other type
            // are not included in the header total.
            var count = 0;
            var logMessage = new StringBuilder();
            foreach (var utlOperation in operations)
            {
                switch (utlOperation)
                {
                    case UtlOperation utlHiOperation:
                        var hiCommand = utlHiOperation.ParentHiCommand;

                        // Writes the input dictionary for the command, not its output.
                        logMessage.AppendLine($"Command name: {hiCommand.Name}: ");
                        LogHiCommandParameterValues(logMessage, hiCommand.Input, hiCommand.Name);
                        count++;
                        break;
                    case UtlEventSubscriptionOperation utlOperationEvent:
                        logMessage.AppendLine($"Command name: {utlOperation.Name}" +
                            $"{Environment.NewLine}" +
                            $"event_info: {string.Join(" ", utlOperationEvent.EventInfo.Select(b => b.ToString()))}");
                        count++;
                        break;
                }
            }

            // The header is built after the loop because the count is only known then. Inserting
            // it at index 0 puts it above the per-command lines, for example "Port: COM3 HI
            // commands: 3".
            string preLine = string.IsNullOrEmpty(port) ? $"HI commands: {count}{Environment.NewLine}" :
                                                          $"Port: {port} HI commands: {count}{Environment.NewLine}";

            logMessage.Insert(0, preLine);

            logger.Debug(logMessage.ToString(), caller: nameof(LogInputUtlOperations));
        }

        /// <summary>
        /// Aurora commands are only counted here, not detailed. When eventDecoderInfo is null,
        /// subscription results carry no event names.
        /// </summary>
        public static void LogOperationsEnd(ILogger logger, string port, (IDictionary<int, ServiceInfo> serviceInfos, IHICommandEventFactoryProvider commandEventFactoryProvider)? eventDecoderInfo, params IOperation[] operations)
        {
            if (logger is not null && logger.IsDebugEnabled)
            {
                IHICommand[] auroraCommands = operations.OfType<OperationCustom>().Select(c => c.ParentHiCommand).ToArray();

                if (auroraCommands.Any())
                {
                    logger.Debug(() => $"Done executing HI commands: {auroraCommands.Length}", caller: nameof(LogOperationsEnd));
                }

                IUtlOperation[] utlOperations = operations.OfType<IUtlOperation>().ToArray();

                if (utlOperations.Any())
                {
                    LogOutputUtlOperations(utlOperations, logger, port, eventDecoderInfo);
                }
            }
        }

        private static void LogOutputUtlOperations(IUtlOperation[] operations, ILogger logger, string port, (IDictionary<int, ServiceInfo> serviceInfos, IHICommandEventFactoryProvider commandEventFactoryProvider)? eventDecoderInfo)
        {
            // Unlike the input log, this header uses operations.Length, so unmatched operation
            // types are still counted.
            var logMessage = new StringBuilder();

            if (!string.IsNullOrEmpty(port))
            {
                logMessage.AppendLine($"Port: {port} HI commands: {operations.Length}");
            }
            else
            {
                logMessage.AppendLine($"HI commands: {operations.Length}");
            }

            logMessage.AppendLine($"Done executing HI commands: {operations.Length}");

            foreach (IUtlOperation operation in operations)
            {
                switch (operation)
                {
                    case UtlOperation utlHiOperation:
                        logMessage.AppendLine($"Command result: {utlHiOperation.ParentHiCommand.Name}, operation code: {utlHiOperation.Result.OperationStatusCode}");
                        LogHiCommandParameterValues(logMessage, utlHiOperation.ParentHiCommand.Output, utlHiOperation.ParentHiCommand.Name);
                        break;

                    case UtlEventSubscriptionOperation utlEventSubscriptionOperation:
                        logMessage.AppendLine($"Command result: {operation.Name}, operation code: {utlEventSubscriptionOperation.Result.OperationStatusCode}" +
                            $"{Environment.NewLine}" +
                            $"index_of_first_error: {utlEventSubscriptionOperation.IndexOfFirstError}" +
                            $"{GetEventInfo(logger, eventDecoderInfo, utlEventSubscriptionOperation.EventInfo)}");
                        break;
                }
            }

            logger.Debug(logMessage.ToString(), caller: nameof(LogOutputUtlOperations));
        }

        /// <summary>
        /// Turns raw subscription bytes into event names. It returns an empty string when no
        /// decoder information is supplied or when decoding fails.
        /// </summary>
        private static string GetEventInfo(ILogger logger, (IDictionary<int, ServiceInfo> serviceInfos, IHICommandEventFactoryProvider commandEventFactoryProvider)? eventDecoderInfo, byte[] eventInfo)
        {
            if (!eventDecoderInfo.HasValue)
            {
                return string.Empty;
            }

            try
            {
                var gatheredEventInfo = new System.Collections.Generic.List<string>();
                // Reads bytes in pairs: the service handle, then the event id. For example, {5, 2}
                // looks up the single service whose Handle is 5, then the event with id 2 for that
                // service's Id.
                for (int i = 0; i < eventInfo.Length; i += 2)
                {
                    var serviceInfo = eventDecoderInfo.Value.serviceInfos.Values.Single(s => s.Handle == eventInfo[i]);
                    // The cast, both Single calls and an odd-length array (where i + 1 runs past
                    // the end) can all throw. Every such exception lands in the catch below.
                    var hiEvent = ((IUtlServiceContractsFactory)eventDecoderInfo.Value.commandEventFactoryProvider).Events.Single(x => x.Key.eventId == eventInfo[i + 1] && x.Key.serviceId == serviceInfo.Id).Value;
                    gatheredEventInfo.Add(hiEvent.Name);
                }

                return $"{Environment.NewLine}" +
                       $"events: {string.Join(", ", gatheredEventInfo)}";
            }
            catch (Exception e)
            {
                // A decoding failure only produces a warning and leaves the event names out; it
                // never stops the surrounding log.
                logger?.Warn("GetEventInfo failed.", e, nameof(GetEventInfo));

                return string.Empty;
            }
        }

        private static void LogInputAuroraCommands(IHICommand[] commands, ILogger logger, string port = null)
        {
            // A null array is treated as empty, so the header reads "HI commands: 0" and no
            // commands are listed.
            commands = commands ?? Array.Empty<IHICommand>();
            var logMessage = new StringBuilder();
            if (!string.IsNullOrEmpty(port))
            {
                logMessage.AppendLine($"Port: {port} HI commands: {commands.Length}");
            }
            else
            {
                logMessage.AppendLine($"HI commands: {commands.Length}");
            }

            foreach (var command in commands)
            {
                logMessage.AppendLine($"Command name: {command.Name}: ");
                LogHiCommandParameterValues(logMessage, command.Input, command.Name);
            }

            logger.Debug(logMessage.ToString(), caller: nameof(LogInputAuroraCommands));
        }

        /// <summary>
        /// Appends one "key: value" line per entry to the shared builder. The command name decides
        /// whether byte arrays are treated as CBOR.
        /// </summary>
        private static void LogHiCommandParameterValues(StringBuilder sb, System.Collections.Generic.IReadOnlyDictionary<string, object> inputOutputDict, string commandName)
        {
            foreach(var kvp in inputOutputDict)
            {
                string stringValue = string.Empty;

                sb.Append($"{kvp.Key}: ");
                switch (kvp.Value)
                {
                    // For a CBOR command the builder receives the decoded JSON, or the error text,
                    // followed by the hex dump. stringValue stays empty, so the final AppendLine
                    // adds a blank line.
                    case byte[] asByteArray:
                        if (IsCborBinary(commandName))
                        {
                            try
                            {
                                var dictionary = CborSerializer.Deserialize(asByteArray);
                                SerializeDecodedCbor(dictionary, sb);
                            }
                            catch (Exception ex)
                            {
                                sb.AppendLine($"Failed to deserialize CBOR data: {ex.Message}");
                            }

                            sb.AppendLine($"CBOR binary: {string.Join(" ", asByteArray.Select(x => x.ToString("X2")))}");
                        }
                        else
                        {
                            // Writes bytes as two-digit uppercase hex, for example {0x0A, 0xFF}
                            // becomes "0A FF".
                            stringValue = string.Join(" ", asByteArray.Select(x => x.ToString("X2")));
                        }
                        break;
                    case int[] asIntArray:
                        // Example: {1, 2} becomes "[1, 2]".
                        stringValue = $"[{string.Join(", ", asIntArray)}]";
                        break;
                    case System.Collections.Generic.Dictionary<string, object> asDictionary:
                        // Serialized with default options, not serializerOptions, so default
                        // escaping applies here.
                        stringValue = JsonSerializer.Serialize(asDictionary);
                        break;
                    default:
                        stringValue = kvp.Value.ToString();
                        break;
                }
                sb.AppendLine(stringValue);
            }
        }

        /// <summary>
        /// An exact, case-sensitive match against the names produced by DetectInfo.ToHiCommandName.
        /// </summary>
        private static bool IsCborBinary(string commandName)
        {   
            string[] detectionCommands = { "detect_info.get_version", 
                                            "detect_info.get_hiid", 
                                            "detect_info.get_ssm_info", 
                                            "detect_info.get_app_state", 
                                            "detect_info.get_detect_info" };

            return detectionCommands.Any(x => x == commandName);
        }

        private static void SerializeDecodedCbor(System.Collections.Generic.IReadOnlyDictionary<string, object> dictionary, StringBuilder sb)
        {
            // Serialization errors are written into the log text so the rest of the message is
            // still produced.
            try
            {
                string result = JsonSerializer.Serialize(dictionary, serializerOptions);

                sb.AppendLine(result);
            }
            catch (Exception ex)
            {
                sb.AppendLine($"Failed to serialize dictionary to json: {ex.Message}");
            }
        }
    }
}
