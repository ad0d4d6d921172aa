/*
 * Holds a Version read with VersionJsonConverter inside ObjectJsonConverter's version case.
 */
using System;
using System.Text.Json.Serialization;

namespace Syrora.MpHal.ChipService.RemoteAssistance.Serialization.Converters
{
    public class VersionProperty : PropertyBase
    {
        public Version Value { get; set; }
    }
}
