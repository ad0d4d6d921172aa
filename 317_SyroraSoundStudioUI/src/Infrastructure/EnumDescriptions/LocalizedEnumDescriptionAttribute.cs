/*
 * Marks an enum field with the name of the EnumsResources property that EnumExtensions reads for
 * that member's description.
 */
using System;

namespace Syrora.SoundStudio.UI.Infrastructure.EnumDescriptions
{
    [AttributeUsage(AttributeTargets.Field)]
    internal class LocalizedEnumDescriptionAttribute : Attribute
    {
        public LocalizedEnumDescriptionAttribute(string resourceKey)
        {
            ResourceKey = resourceKey;
        }

        public string ResourceKey { get; }
    }
}
