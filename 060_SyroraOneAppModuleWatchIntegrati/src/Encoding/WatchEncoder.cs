/*
 * Turns either a watch state or a language response into a JSON string through the injected
 * serializer. Both overloads use the same per-call options, which register the watch date
 * converter, so date values in either payload follow that converter's format and not the
 * serializer's default.
 */
using System.Text.Json;
using System.Text.Json.Serialization;
using Syrora.OneApp.Lib.InternalFramework.Json;
using Syrora.OneApp.Module.WatchIntegration.Core.Language;
using Syrora.OneApp.Module.WatchIntegration.Core.StateTracking;

namespace Syrora.OneApp.Module.WatchIntegration.Core.Encoding
{
    /// <inheritdoc />
    public class WatchEncoder : IWatchEncoder
    {
        private readonly IJsonSerializer _jsonSerializer;

        /// <summary>
        /// Initializes a new instance of the <see cref="WatchEncoder"/> class.
        /// </summary>
        /// <param name="jsonSerializer">Class provides support for serializing and deserializing JSON.</param>
        public WatchEncoder(IJsonSerializer jsonSerializer)
        {
            _jsonSerializer = jsonSerializer;
        }

        /// <summary>
        /// Builds a new options object on each call, so no options instance is shared between
        /// serializations. Only the date converter is added; every other setting keeps its default.
        /// </summary>
        private static JsonSerializerOptions GetSerializerOptions() =>
            new()
            {
                Converters = { new WatchJsonDateConverter() }
            };

        /// <inheritdoc />
        public string SerializeWithDateFormatter(WatchState state) =>
            _jsonSerializer.Serialize(state, GetSerializerOptions());

        /// <inheritdoc />
        public string SerializeWithDateFormatter(WatchLanguageResponse response) =>
            _jsonSerializer.Serialize(response, GetSerializerOptions());
    }
}
