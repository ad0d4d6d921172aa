/*
 * Converts FunctionArgument values to and from JSON for the remote-assistance serializer. Reading
 * first asks the base class for the type information embedded in the JSON object. A pair of types
 * headed by ChipCommandFunctionArgument selects a concrete chip command from a fixed chain, which
 * is read as FunctionArgument<T> and rewrapped. A single type is checked against FunctionArgument
 * and deserialized directly. Writing reads the argument's public Value property by reflection,
 * records the argument's full type name under "$type", and branches on the short name of the
 * value's runtime type. Boolean, String, Int32 and the listed state and option payloads are
 * embedded as serialized JSON text, and chip commands as a nested "Value" object.
 */
namespace Syrora.MpHal.ChipService.RemoteAssistance.Serialization.Converters
{
    using System;
    using System.Linq;
    using System.Reflection;
    using System.Runtime.Serialization;
    using System.Text.Json;
    
    using Syrora.MpHal.ChipService.ChipCommands;
    using Syrora.MpHal.ChipService.ChipCommands.DeviceUpdate;
    using Syrora.MpHal.ChipService.ChipCommands.LegacyRemoteControl;
    using DeviceUpdate = Syrora.MpHal.ChipService.ChipCommands.DeviceUpdate;
    using LegacyRemoteControl = Syrora.MpHal.ChipService.ChipCommands.LegacyRemoteControl;

    /// <summary>
    /// Handles the FunctionArgument base type. Its generic FunctionArgument&lt;T&gt; forms and the
    /// ChipCommandFunctionArgument wrapper are told apart inside Read and Write by explicit type
    /// checks.
    /// </summary>
    public class FunctionArgumentJsonConverter : BaseJsonConverter<FunctionArgument>
    {
        /// <summary>
        /// Returns null only from the single-type branch, when the inner deserialization yields
        /// null. The chip command branch always returns a new wrapper, though that wrapper's Value
        /// may be null.
        /// </summary>
        public override FunctionArgument? Read(
            ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        {
            // The reader is passed by ref, so the deserialization calls below continue from
            // whatever position this helper leaves it at.
            var additionalTypes = ExtractTypeInformationInsideJsonObject(ref reader);

            // Exactly two types with ChipCommandFunctionArgument first marks a chip command
            // wrapper whose second type names the command. Any other count, or a different first
            // type, goes to the single-type branch below.
            if (additionalTypes.Count == 2 && additionalTypes[0] == typeof(ChipCommandFunctionArgument))
            {
                // Every comparison below uses == against an exact type. A subclass of a listed
                // command therefore matches no branch and reaches the NotImplementedException.
                var innerTypeToConvert = additionalTypes[1];
                // Branches differ only in the generic argument handed to
                // DeserializeFunctionArgument. A new command type needs a branch here and a
                // matching case in Write, where it is keyed by its short type name.
                if (innerTypeToConvert == typeof(HIChipCommand))
                {
                    return DeserializeFunctionArgument<HIChipCommand>(ref reader, options);
                }
                else if (innerTypeToConvert == typeof(UpdateBondingChipCommand))
                {
                    return DeserializeFunctionArgument<UpdateBondingChipCommand>(ref reader, options);
                }
                else if (innerTypeToConvert == typeof(ChipParameterChipCommand))
                {
                    return DeserializeFunctionArgument<ChipParameterChipCommand>(ref reader, options);
                }
                else if (innerTypeToConvert == typeof(ActionChipCommand))
                {
                    return DeserializeFunctionArgument<ActionChipCommand>(ref reader, options);
                }
                else if (innerTypeToConvert == typeof(ChangeModeChipCommand))
                {
                    return DeserializeFunctionArgument<ChangeModeChipCommand>(ref reader, options);
                }
                else if (innerTypeToConvert == typeof(GetFittingSystemDataChipCommand))
                {
                    return DeserializeFunctionArgument<GetFittingSystemDataChipCommand>(ref reader, options);
                }
                else if (innerTypeToConvert == typeof(GetProgramChipCommand))
                {
                    return DeserializeFunctionArgument<GetProgramChipCommand>(ref reader, options);
                }
                else if (innerTypeToConvert == typeof(HIChipCommand))
                {
                    return DeserializeFunctionArgument<HIChipCommand>(ref reader, options);
                }
                else if (innerTypeToConvert == typeof(HIConfigurationChipCommand))
                {
                    return DeserializeFunctionArgument<HIConfigurationChipCommand>(ref reader, options);
                }
                else if (innerTypeToConvert == typeof(IdentifyChipCommand))
                {
                    return DeserializeFunctionArgument<IdentifyChipCommand>(ref reader, options);
                }
                else if (innerTypeToConvert == typeof(DetectInfoChipCommand))
                {
                    return DeserializeFunctionArgument<DetectInfoChipCommand>(ref reader, options);
                }
                else if (innerTypeToConvert == typeof(SettingsDocumentChipCommand))
                {
                    return DeserializeFunctionArgument<SettingsDocumentChipCommand>(ref reader, options);
                }
                else if (innerTypeToConvert == typeof(ProgramChangeChipCommand))
                {
                    return DeserializeFunctionArgument<ProgramChangeChipCommand>(ref reader, options);
                }
                else if (innerTypeToConvert == typeof(ReadUpdateIdChipCommand))
                {
                    return DeserializeFunctionArgument<ReadUpdateIdChipCommand>(ref reader, options);
                }
                else if (innerTypeToConvert == typeof(ReadLegacyInstrumentDeviceIdChipCommand))
                {
                    return DeserializeFunctionArgument<ReadLegacyInstrumentDeviceIdChipCommand>(ref reader, options);
                }
                else if (innerTypeToConvert == typeof(ResetChipCommand))
                {
                    return DeserializeFunctionArgument<ResetChipCommand>(ref reader, options);
                }
                else if (innerTypeToConvert == typeof(SideRecognitionBeepsChipCommand))
                {
                    return DeserializeFunctionArgument<SideRecognitionBeepsChipCommand>(ref reader, options);
                }
                else if (innerTypeToConvert == typeof(WriteImageChipCommand))
                {
                    return DeserializeFunctionArgument<WriteImageChipCommand>(ref reader, options);
                }
                else if (innerTypeToConvert == typeof(ReadRawBinaryChipCommand))
                {
                    return DeserializeFunctionArgument<ReadRawBinaryChipCommand>(ref reader, options);
                }
                else if (innerTypeToConvert == typeof(WriteRawBinaryChipCommand))
                {
                    return DeserializeFunctionArgument<WriteRawBinaryChipCommand>(ref reader, options);
                }
                else if (innerTypeToConvert == typeof(DeviceUpdate.BootIntoApplicationChipCommand))
                {
                    return DeserializeFunctionArgument<DeviceUpdate.BootIntoApplicationChipCommand>(ref reader, options);
                }
                else if (innerTypeToConvert == typeof(DeviceUpdate.ApplyDeviceUpdatePackageChipCommand))
                {
                    return DeserializeFunctionArgument<DeviceUpdate.ApplyDeviceUpdatePackageChipCommand>(ref reader, options);
                }
                else if (innerTypeToConvert == typeof(DeviceUpdate.InitializeDeviceUpdateSessionChipCommand))
                {
                    return DeserializeFunctionArgument<DeviceUpdate.InitializeDeviceUpdateSessionChipCommand>(ref reader, options);
                }
                else if (innerTypeToConvert == typeof(DeviceUpdate.ConfirmDeviceUpdateChipCommand))
                {
                    return DeserializeFunctionArgument<DeviceUpdate.ConfirmDeviceUpdateChipCommand>(ref reader, options);
                }
                else if (innerTypeToConvert == typeof(DeviceUpdate.KeepAliveDeviceUpdateChipCommand))
                {
                    return DeserializeFunctionArgument<DeviceUpdate.KeepAliveDeviceUpdateChipCommand>(ref reader, options);
                }
                else if (innerTypeToConvert == typeof(ControlledStateTimeoutChipCommand))
                {
                    return DeserializeFunctionArgument<ControlledStateTimeoutChipCommand>(ref reader, options);
                }
                else if (innerTypeToConvert == typeof(GetRssiChipCommand))
                {
                    return DeserializeFunctionArgument<GetRssiChipCommand>(ref reader, options);
                }
                else if (innerTypeToConvert == typeof(LegacyRemoteControl.ReadFromCharacteristicChipCommand))
                {
                    return DeserializeFunctionArgument<LegacyRemoteControl.ReadFromCharacteristicChipCommand>(ref reader, options);
                }
                else if (innerTypeToConvert == typeof(LegacyRemoteControl.CharacteristicNotificationsChipCommand))
                {
                    return DeserializeFunctionArgument<LegacyRemoteControl.CharacteristicNotificationsChipCommand>(ref reader, options);
                }
                else if (innerTypeToConvert == typeof(LegacyRemoteControl.WriteToCharacteristicChipCommand))
                {
                    return DeserializeFunctionArgument<LegacyRemoteControl.WriteToCharacteristicChipCommand>(ref reader, options);
                }
                else
                {
                    // Reached for any command type not named above, including subclasses of listed
                    // ones. Nothing more is read from the reader before the throw.
                    throw new NotImplementedException($"{innerTypeToConvert} not implemented.");
                }
            }
            else
            {
                // Single throws InvalidOperationException if the list is empty or holds more than
                // one type. That includes a two-type list whose first entry is not
                // ChipCommandFunctionArgument.
                var argumentType = additionalTypes.Single();
                // A null type and a type not assignable to FunctionArgument both end in
                // JsonException before any payload is read.
                if (argumentType == null || !typeof(FunctionArgument).IsAssignableFrom(argumentType))
                {
                    throw new JsonException($"{argumentType} is not a {nameof(FunctionArgument)}.");
                }

                // Deserializes into the concrete runtime type named in the JSON, for example a
                // FunctionArgument<bool>, using the caller's options. Because of the check above,
                // the cast only ever sees a FunctionArgument instance or null.
                return (FunctionArgument?)JsonSerializer.Deserialize(ref reader, argumentType, options);
            }
        }

        /// <summary>
        /// Bridges the generic JSON shape to the non-generic wrapper. The payload is read as
        /// FunctionArgument&lt;T&gt;, so the command type T drives deserialization, and then only
        /// its Value is carried over into a new ChipCommandFunctionArgument.
        /// </summary>
        private ChipCommandFunctionArgument DeserializeFunctionArgument<T>(ref Utf8JsonReader reader, JsonSerializerOptions options) where T : ChipCommand
        {
            // A JSON null here gives a null result. The next line turns that into a wrapper with a
            // null Value rather than returning null.
            var functionArgument = (FunctionArgument<T>?)JsonSerializer.Deserialize(ref reader, typeof(FunctionArgument<T>), options);
            return new ChipCommandFunctionArgument { Value = functionArgument?.Value };
        }

        /// <summary>
        /// Produces one JSON object per argument: "$type" with the argument's full type name, then
        /// one payload property. The payload property is chosen by the short name of Value's
        /// runtime type, is "$value": null when there is no value, and an unknown type throws.
        /// </summary>
        public override void Write(Utf8JsonWriter writer, FunctionArgument value, JsonSerializerOptions options)
        {
            // The object is opened before any type checks. An exception from a cast or from the
            // default case therefore leaves the writer inside an unfinished object.
            writer.WriteStartObject();

            // Read by reflection, so any subclass with a public instance property named Value
            // supplies the payload. If that property is missing, its value is null, or value
            // itself is null, then val is null and the null case below is taken.
            var val = value?.GetType().GetProperty("Value", BindingFlags.Public | BindingFlags.Instance | BindingFlags.GetProperty)?.GetValue(value);
            // Only the short Name is kept, without namespace, for example "Int32" for an int or
            // "ResetChipCommand" for that command. The switch below matches on these strings.
            var valueType = val?.GetType().Name;

            // Records the wrapper's full type name, not the payload's. For a closed generic such
            // as FunctionArgument<int>, that name includes its type arguments in brackets. A null
            // value writes "$type": null.
            writer.WriteString("$type", value?.GetType().FullName);

            switch (valueType)
            {
                // A missing argument and an argument whose Value is null both land here, so the
                // output cannot tell them apart beyond "$type".
                case null:
                    writer.WriteNull("$value");
                    break;
                // The cast to FunctionArgument<bool> assumes Value's type matches the wrapper's
                // generic argument. A different subclass whose Value happens to be a bool throws
                // InvalidCastException. The argument is serialized to a JSON string first and
                // stored as string content, so a reader sees escaped JSON text, not a nested
                // object.
                case "Boolean":
                    writer.WriteString(
                        "BooleanFunctionArgument",
                        JsonSerializer.Serialize((FunctionArgument<bool>)value, options));
                    break;
                case "String":
                    writer.WriteString(
                        "StringFunctionArgument",
                        JsonSerializer.Serialize((FunctionArgument<string>)value, options));
                    break;
                case "Int32":
                    writer.WriteString(
                        "IntFunctionArgument",
                        JsonSerializer.Serialize((FunctionArgument<int>)value, options));
                    break;
                // The same string-embedding pattern repeats for each remaining non-command
                // payload. Each payload has its own property name, which is the only record of the
                // payload kind apart from "$type".
                case "ConnectionState":
                    writer.WriteString(
                        "ConnectionStateFunctionArgument",
                        JsonSerializer.Serialize((FunctionArgument<ConnectionState>)value, options));
                    break;
                case "CommunicationStates":
                    writer.WriteString(
                        "CommunicationStatesFunctionArgument",
                        JsonSerializer.Serialize((FunctionArgument<CommunicationStates>)value, options));
                    break;
                case "PortScanMode":
                    writer.WriteString(
                        "PortScanModeFunctionArgument",
                        JsonSerializer.Serialize((FunctionArgument<PortScanMode>)value, options));
                    break;
                case "ScanningType":
                    writer.WriteString(
                        "ScanningTypeFunctionArgument",
                        JsonSerializer.Serialize((FunctionArgument<ScanningType>)value, options));
                    break;
                // Unlike its neighbours, this property name has no FunctionArgument suffix. Code
                // that builds these names by pattern would not produce it.
                case "InstrumentDetails":
                    writer.WriteString(
                        "InstrumentDetails",
                        JsonSerializer.Serialize((FunctionArgument<InstrumentDetails>)value, options));
                    break;
                case "MediumParameters":
                    writer.WriteString(
                        "MediumParametersFunctionArgument",
                        JsonSerializer.Serialize((FunctionArgument<MediumParameters>)value, options));
                    break;
                case "ConnectionOption":
                    writer.WriteString(
                        "ConnectionOptionFunctionArgument",
                        JsonSerializer.Serialize((FunctionArgument<ConnectionOption>)value, options));
                    break;
                case "SessionType":
                    writer.WriteString(
                        "SessionTypeFunctionArgument",
                        JsonSerializer.Serialize((FunctionArgument<SessionType>)value, options));
                    break;
                case "ConnectionOptions":
                    writer.WriteString(
                        "ConnectionOptionsFunctionArgument",
                        JsonSerializer.Serialize((FunctionArgument<ConnectionOptions>)value, options));
                    break;
                case "DisconnectOptions":
                    writer.WriteString(
                        "DisconnectOptionsFunctionArgument",
                        JsonSerializer.Serialize((FunctionArgument<DisconnectOptions>)value, options));
                    break;
                // Chip commands take a different shape: a nested "Value" object instead of an
                // embedded string. The argument must be a ChipCommandFunctionArgument or the cast
                // throws InvalidCastException. The as-cast yields null only when Value's type
                // merely shares this short name.
                case nameof(UpdateBondingChipCommand):
                    writer.WritePropertyName("Value");
                    // Passing ChipCommand as the declared type makes the serializer use the
                    // ChipCommand contract for the value. Which derived members appear depends on
                    // the converters and polymorphism settings in the options returned by
                    // PreventConverterCallingItSelf.
                    JsonSerializer.Serialize(
                        writer,
                        ((ChipCommandFunctionArgument)value).Value as UpdateBondingChipCommand,
                        typeof(ChipCommand),
                        PreventConverterCallingItSelf(options));
                    break;
                case nameof(ChipParameterChipCommand):
                    writer.WritePropertyName("Value");
                    JsonSerializer.Serialize(
                        writer,
                        ((ChipCommandFunctionArgument)value).Value as ChipParameterChipCommand,
                        typeof(ChipCommand),
                        PreventConverterCallingItSelf(options));
                    break;
                case nameof(ActionChipCommand):
                    writer.WritePropertyName("Value");
                    JsonSerializer.Serialize(
                        writer,
                        ((ChipCommandFunctionArgument)value).Value as ActionChipCommand,
                        typeof(ChipCommand),
                        PreventConverterCallingItSelf(options));
                    break;
                case nameof(ChangeModeChipCommand):
                    writer.WritePropertyName("Value");
                    JsonSerializer.Serialize(
                        writer,
                        ((ChipCommandFunctionArgument)value).Value as ChangeModeChipCommand,
                        typeof(ChipCommand),
                        PreventConverterCallingItSelf(options));
                    break;
                case nameof(GetFittingSystemDataChipCommand):
                    writer.WritePropertyName("Value");
                    JsonSerializer.Serialize(
                        writer,
                        ((ChipCommandFunctionArgument)value).Value as GetFittingSystemDataChipCommand,
                        typeof(ChipCommand),
                        PreventConverterCallingItSelf(options));
                    break;
                case nameof(GetProgramChipCommand):
                    writer.WritePropertyName("Value");
                    JsonSerializer.Serialize(
                        writer,
                        ((ChipCommandFunctionArgument)value).Value as GetProgramChipCommand,
                        typeof(ChipCommand),
                        PreventConverterCallingItSelf(options));
                    break;
                // This and every later case repeat the same three steps, changing only the label
                // and the type in the as-cast. The label must equal the command's short type name
                // for the case to be reached.
                case nameof(HIChipCommand):
                    writer.WritePropertyName("Value");
                    JsonSerializer.Serialize(
                        writer,
                        ((ChipCommandFunctionArgument)value).Value as HIChipCommand,
                        typeof(ChipCommand),
                        PreventConverterCallingItSelf(options));
                    break;
                case nameof(HIConfigurationChipCommand):
                    writer.WritePropertyName("Value");
                    JsonSerializer.Serialize(
                        writer,
                        ((ChipCommandFunctionArgument)value).Value as HIConfigurationChipCommand,
                        typeof(ChipCommand),
                        PreventConverterCallingItSelf(options));
                    break;
                case nameof(IdentifyChipCommand):
                    writer.WritePropertyName("Value");
                    JsonSerializer.Serialize(
                        writer,
                        ((ChipCommandFunctionArgument)value).Value as IdentifyChipCommand,
                        typeof(ChipCommand),
                        PreventConverterCallingItSelf(options));
                    break;
                case nameof(DetectInfoChipCommand):
                    writer.WritePropertyName("Value");
                    JsonSerializer.Serialize(
                        writer,
                        ((ChipCommandFunctionArgument)value).Value as DetectInfoChipCommand,
                        typeof(ChipCommand),
                        PreventConverterCallingItSelf(options));
                    break;
                case nameof(SettingsDocumentChipCommand):
                    writer.WritePropertyName("Value");
                    JsonSerializer.Serialize(
                        writer,
                        ((ChipCommandFunctionArgument)value).Value as SettingsDocumentChipCommand,
                        typeof(ChipCommand),
                        PreventConverterCallingItSelf(options));
                    break;
                case nameof(ProgramChangeChipCommand):
                    writer.WritePropertyName("Value");
                    JsonSerializer.Serialize(
                        writer,
                        ((ChipCommandFunctionArgument)value).Value as ProgramChangeChipCommand,
                        typeof(ChipCommand),
                        PreventConverterCallingItSelf(options));
                    break;
                case nameof(ReadUpdateIdChipCommand):
                    writer.WritePropertyName("Value");
                    JsonSerializer.Serialize(
                        writer,
                        ((ChipCommandFunctionArgument)value).Value as ReadUpdateIdChipCommand,
                        typeof(ChipCommand),
                        PreventConverterCallingItSelf(options));
                    break;
                case nameof(ReadLegacyInstrumentDeviceIdChipCommand):
                    writer.WritePropertyName("Value");
                    JsonSerializer.Serialize(
                        writer,
                        ((ChipCommandFunctionArgument)value).Value as ReadLegacyInstrumentDeviceIdChipCommand,
                        typeof(ChipCommand),
                        PreventConverterCallingItSelf(options));
                    break;
                case nameof(ResetChipCommand):
                    writer.WritePropertyName("Value");
                    JsonSerializer.Serialize(
                        writer,
                        ((ChipCommandFunctionArgument)value).Value as ResetChipCommand,
                        typeof(ChipCommand),
                        PreventConverterCallingItSelf(options));
                    break;
                case nameof(SideRecognitionBeepsChipCommand):
                    writer.WritePropertyName("Value");
                    JsonSerializer.Serialize(
                        writer,
                        ((ChipCommandFunctionArgument)value).Value as SideRecognitionBeepsChipCommand,
                        typeof(ChipCommand),
                        PreventConverterCallingItSelf(options));
                    break;
                case nameof(WriteImageChipCommand):
                    writer.WritePropertyName("Value");
                    JsonSerializer.Serialize(
                        writer,
                        ((ChipCommandFunctionArgument)value).Value as WriteImageChipCommand,
                        typeof(ChipCommand),
                        PreventConverterCallingItSelf(options));
                    break;
                case nameof(ReadRawBinaryChipCommand):
                    writer.WritePropertyName("Value");
                    JsonSerializer.Serialize(
                        writer,
                        ((ChipCommandFunctionArgument)value).Value as ReadRawBinaryChipCommand,
                        typeof(ChipCommand),
                        PreventConverterCallingItSelf(options));
                    break;
                case nameof(WriteRawBinaryChipCommand):
                    writer.WritePropertyName("Value");
                    JsonSerializer.Serialize(
                        writer,
                        ((ChipCommandFunctionArgument)value).Value as WriteRawBinaryChipCommand,
                        typeof(ChipCommand),
                        PreventConverterCallingItSelf(options));
                    break;
                // nameof yields only the simple name, so the DeviceUpdate alias does not reach the
                // output. A command from another namespace with the same simple name would hit
                // this case and then be written as null through the as-cast.
                case nameof(DeviceUpdate.BootIntoApplicationChipCommand):
                    writer.WritePropertyName("Value");
                    JsonSerializer.Serialize(
                        writer,
                        ((ChipCommandFunctionArgument)value).Value as DeviceUpdate.BootIntoApplicationChipCommand,
                        typeof(ChipCommand),
                        PreventConverterCallingItSelf(options));
                    break;
                case nameof(DeviceUpdate.ApplyDeviceUpdatePackageChipCommand):
                    writer.WritePropertyName("Value");
                    JsonSerializer.Serialize(
                        writer,
                        ((ChipCommandFunctionArgument)value).Value as DeviceUpdate.ApplyDeviceUpdatePackageChipCommand,
                        typeof(ChipCommand),
                        PreventConverterCallingItSelf(options));
                    break;
                case nameof(DeviceUpdate.InitializeDeviceUpdateSessionChipCommand):
                    writer.WritePropertyName("Value");
                    JsonSerializer.Serialize(
                        writer,
                        ((ChipCommandFunctionArgument)value).Value as DeviceUpdate.InitializeDeviceUpdateSessionChipCommand,
                        typeof(ChipCommand),
                        PreventConverterCallingItSelf(options));
                    break;
                case nameof(DeviceUpdate.ConfirmDeviceUpdateChipCommand):
                    writer.WritePropertyName("Value");
                    JsonSerializer.Serialize(
                        writer,
                        ((ChipCommandFunctionArgument)value).Value as DeviceUpdate.ConfirmDeviceUpdateChipCommand,
                        typeof(ChipCommand),
                        PreventConverterCallingItSelf(options));
                    break;
                case nameof(DeviceUpdate.KeepAliveDeviceUpdateChipCommand):
                    writer.WritePropertyName("Value");
                    JsonSerializer.Serialize(
                        writer,
                        ((ChipCommandFunctionArgument)value).Value as DeviceUpdate.KeepAliveDeviceUpdateChipCommand,
                        typeof(ChipCommand),
                        PreventConverterCallingItSelf(options));
                    break;
                case nameof(ControlledStateTimeoutChipCommand):
                    writer.WritePropertyName("Value");
                    JsonSerializer.Serialize(
                        writer,
                        ((ChipCommandFunctionArgument)value).Value as ControlledStateTimeoutChipCommand,
                        typeof(ChipCommand),
                        PreventConverterCallingItSelf(options));
                    break;
                case nameof(GetRssiChipCommand):
                    writer.WritePropertyName("Value");
                    JsonSerializer.Serialize(
                        writer,
                        ((ChipCommandFunctionArgument)value).Value as GetRssiChipCommand,
                        typeof(ChipCommand),
                        PreventConverterCallingItSelf(options));
                    break;
                // The same simple-name matching applies to the LegacyRemoteControl aliases in this
                // and the next two cases.
                case nameof(LegacyRemoteControl.ReadFromCharacteristicChipCommand):
                    writer.WritePropertyName("Value");
                    JsonSerializer.Serialize(
                        writer,
                        ((ChipCommandFunctionArgument)value).Value as LegacyRemoteControl.ReadFromCharacteristicChipCommand,
                        typeof(ChipCommand),
                        PreventConverterCallingItSelf(options));
                    break;
                case nameof(LegacyRemoteControl.CharacteristicNotificationsChipCommand):
                    writer.WritePropertyName("Value");
                    JsonSerializer.Serialize(
                        writer,
                        ((ChipCommandFunctionArgument)value).Value as LegacyRemoteControl.CharacteristicNotificationsChipCommand,
                        typeof(ChipCommand),
                        PreventConverterCallingItSelf(options));
                    break;
                case nameof(LegacyRemoteControl.WriteToCharacteristicChipCommand):
                    writer.WritePropertyName("Value");
                    JsonSerializer.Serialize(
                        writer,
                        ((ChipCommandFunctionArgument)value).Value as LegacyRemoteControl.WriteToCharacteristicChipCommand,
                        typeof(ChipCommand),
                        PreventConverterCallingItSelf(options));
                    break;
                // Any payload type not listed ends here, such as other primitives or new commands.
                // The exception is SerializationException, not the JsonException that Read uses.
                default:
                    throw new SerializationException($"Unknown type: {valueType}.");
            }

            // Reached for every case that does not throw, leaving exactly two properties: "$type"
            // and one payload property.
            writer.WriteEndObject();
        }
    }
}
