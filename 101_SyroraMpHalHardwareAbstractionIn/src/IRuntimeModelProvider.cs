/*
 * Answers runtime questions for a hiidProperties dictionary: whether its release package is
 * supported, its CompatibilityInformation, the runtime memory and command maps, and the default
 * production settings as XML.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using Syrora.MpHal.HardwareAbstractionInterfaces.DataTypes;

namespace Syrora.MpHal.HardwareAbstractionInterfaces
{
    public interface IRuntimeModelProvider
    {
        bool IsReleasePackageSupported(IReadOnlyDictionary<string, object> hiidProperties);
        
        CompatibilityInformation GetCompatibilityInformation(IReadOnlyDictionary<string, object> hiidProperties);
        
        XElement GetRuntimeMemoryMap(IReadOnlyDictionary<string, object> hiidProperties);
        
        XElement GetRuntimeCommandMap(IReadOnlyDictionary<string, object> hiidProperties);

        XElement GetDefaultProductionSettings(IReadOnlyDictionary<string, object> hiidProperties);
    }
}
