/*
 * Converts HAL messages to and from JSON with one JsonSerializerOptions instance holding the
 * custom converters. Serialization always goes through DtoSerializer. Deserialization also goes
 * through it, unless the message contains one of the legacy type-name markers; then it is
 * deserialized directly into the requested type. Errors are logged when a logger exists and are
 * then rethrown. JSON errors on read are wrapped with the target type and the full input.
 */
using System;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;
using Syrora.MpHal.ChipService.RemoteAssistance.DTO.Converters;
using Syrora.MpHal.ChipService.RemoteAssistance.DTO.ChipCommands;
using Syrora.MpHal.HardwareAbstractionInterfaces;
using Syrora.MpHal.LoggingInterface;
using Syrora.MpHal.ChipService.RemoteAssistance.Serialization.Converters;


namespace Syrora.MpHal.ChipService.RemoteAssistance.Serialization
{
    /// <inheritdoc />
    public sealed class HalDataSerializer : IHalDataSerializer
    {
        // Logging
        private readonly DtoSerializer dtoSerializer;
        /// <summary>
        /// Null when no logger provider is given, so every logging call in this class is skipped.
        /// </summary>
        private readonly ILogger logger;
        // Specify our own options, so we can refactor our model without breaking things.
        private readonly JsonSerializerOptions options = new()
        {
            Converters =
            {
                new VersionJsonConverter(),
                new IntJsonConverter(),
                new UShortJsonConverter(),
                new DictionaryJsonConverter(),
                new ReadOnlyDictionaryConverter(),
                new ObjectJsonConverter(),
                new JsonStringEnumConverter(),
                new FunctionArgumentJsonConverter(),
                new FunctionArgumentDtoJsonConverter(),
                new ChipCommandJsonConverter<ChipCommand>(),
                new ChipCommandJsonConverter<ChipCommandDTOv1>()
            },
            NumberHandling = JsonNumberHandling.AllowReadingFromString
        };

        /// <summary>
        /// Create object, sets up converters and JsonOptions. Uses <paramref name="loggerProvider"/> for logging.
        /// </summary>
        /// <param name="versionProvider"></param>
        /// <param name="loggerProvider"></param>
        public HalDataSerializer(IRemoteNegotiatedVersionProvider versionProvider, ILoggerProvider? loggerProvider = null)
        {
            // The version provider goes only to DtoSerializer; this class does not read it.
            dtoSerializer = new(versionProvider);
            logger = loggerProvider?.GetLogger(GetType().ToString());
        }

        /// <inheritdoc />
        public string Serialize<TData>(TData data)
        {
            // Checked before the try, so a null argument throws without being logged.
            if (data is null)
            {
                throw new ArgumentNullException(nameof(data));
            }

            try
            {
                // The shared options are passed to DtoSerializer. AllowReadingFromString lets a
                // quoted number such as "42" be read into a numeric member.
                return dtoSerializer.SerializeUsingDto(data, options);
            }
            catch (Exception error)
            {
                // log local data in case of an error to aid debugging
                if (data is HalFunctionPackage hiPackage && hiPackage.Arguments is not null)
                {
                    // For a function package, the log lists one type name per argument, separated
                    // by spaces. A ChipCommandFunctionArgument is replaced by the type of its
                    // value, and a null value or argument adds an empty entry.
                    var builder = new System.Text.StringBuilder();
                    foreach (var argument in hiPackage.Arguments)
                    {
                        if (argument is ChipCommandFunctionArgument chipCommand)
                            builder.Append($" {chipCommand.Value?.GetType()}");
                        else
                            builder.Append($" {argument?.GetType()}");
                    }
                    logger?.Error($"An error occurred during serialization of function arguments: {builder}", error, nameof(Serialize));
                }
                else
                {
                    logger?.Error($"An error occurred during serialization of {data.GetType()}", error, nameof(Serialize));
                }
                    
                // A bare throw keeps the original exception and its stack trace for the caller.
                throw;
            }
        }

        /// <inheritdoc />
        public TData? Deserialize<TData>(string encodedMessage) where TData : class
        {
            try
            {
                // A null or empty message skips the marker check and goes to DtoSerializer.
                if (!string.IsNullOrEmpty(encodedMessage) && IsOldCommand(encodedMessage))
                    return JsonSerializer.Deserialize<TData>(encodedMessage, options);
                return dtoSerializer.DeserializeUsingDto<TData>(encodedMessage, options);
            }
            catch (JsonException error)
            {
                var errorMessage = "An error occurred during deserialization into " + typeof(TData).FullName + " of json: " + encodedMessage;
                // Only JsonException is wrapped, with the target type name and the input text; the
                // original becomes InnerException.
                var wrappedException = new JsonException(errorMessage, error);
                logger?.Error(errorMessage, error, nameof(Deserialize));
                throw wrappedException;
            }
            catch (Exception error)
            {
                // Other exceptions are logged with the input and rethrown unchanged.
                logger?.Error("An error occurred during deserialization of json: " + encodedMessage, error, nameof(Deserialize));
                throw;
            }

        }

        // Will prevent old commands from being converted to DTOs during deserialization.
        private static bool IsOldCommand(string message)
        {
            var markers = new[]
            {
            "Galmeria.Phoenix.BooleanProperty",
            "Galmeria.Phoenix.StringProperty",
            "Galmeria.Phoenix.SpectrumProperty",
            "Galmeria.Phoenix.DoubleProperty",
            "Galmeria.Phoenix.VectorDoubleProperty",
            "Galmeria.Phoenix.MatrixDoubleProperty",
            "Galmeria.Phoenix.IntProperty",
            "Galmeria.Phoenix.VectorIntProperty",
            "Galmeria.Phoenix.MatrixIntProperty",
            "Galmeria.Phoenix.DateTimeProperty",
            "Galmeria.Phoenix.VersionProperty",
            "Galmeria.Phoenix.UIntProperty",
            "Galmeria.Phoenix.VectorProperty",
            "Galmeria.Phoenix.VectorStringProperty"
        };

            // A plain substring match anywhere in the message, including inside string values. A
            // payload containing any listed name therefore bypasses the DTO path.
            return markers.Any(message.Contains);
        }
    }
}
