using System;

namespace Galmeria.Phoenix.BusinessLogic.DetectConnectEngine
{
    public partial class Converters
    {
        /// <summary>
        /// The value of the named string property of the configuration; null when the configuration,
        /// its properties or a string property of that name is missing (the first match wins).
        /// </summary>
        private static string GetStringPropertyValue(HipcConfiguration configuration, string propertyName)
        {
            var props = configuration?.Properties;
            return (props == null ? null : Array.Find(props, p => p.Name == propertyName) as StringProperty)?.Value;
        }
    }
}
