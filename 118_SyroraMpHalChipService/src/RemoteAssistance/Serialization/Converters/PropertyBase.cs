/*
 * Base for the typed property wrappers, carrying the optional property name.
 */
using System.Text.Json.Serialization;

namespace Syrora.MpHal.ChipService.RemoteAssistance.Serialization.Converters
{
    public class PropertyBase
    {
        public string? Name { get; set; }
    }
}
