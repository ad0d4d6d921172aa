/*
 * Reads one string-valued instrument (HIPC) property for the response manager's configuration
 * matching. The group and name are joined into the property's full name.
 */
using System;
using Galmeria.Phoenix;

namespace Galmeria.Phoenix.BusinessLogic.ResponseManager
{
    internal partial class ResponseManagerConfigurationXml
    {
        /// <summary>
        /// Get value of an instrument (HIPC) property, e.g. "HIPC.Style".
        /// </summary>
        private String GetMatchPropertyFromInstrument(String group, String name, Object customArgument)
        {
            // A missing or non-HipcConfiguration argument gives null here, and so a null result.
            var instrument = customArgument as HipcConfiguration;
            // With invariant formatting, group "A" and name "B" always give "A.B", whatever the
            // culture.
            var propertyName = FormattableString.Invariant($"{group}.{name}");
            // Array.Find takes the first exact, case-sensitive name match. A match that is not a
            // StringProperty also becomes null.
            var property = instrument?.Properties != null ? Array.Find(instrument.Properties, p => p.Name == propertyName) as StringProperty : null;
            return property?.Value;
        }
    }
}
