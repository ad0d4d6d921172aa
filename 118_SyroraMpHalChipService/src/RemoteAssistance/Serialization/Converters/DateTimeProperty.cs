/*
 * Holds a DateTime read from a typed property object by ObjectJsonConverter.
 */
using System;
using System.Text.Json.Serialization;

namespace Syrora.MpHal.ChipService.RemoteAssistance.Serialization.Converters
{
    public class DateTimeProperty : PropertyBase
    {
        public DateTime Value { get; set; }
    }
}
