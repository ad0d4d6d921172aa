/*
 * Contract for loading HIID interface definitions, with or without register mappings, and for
 * querying properties by HIID path, chip register name or group, as well as the DIET and XBLE
 * keys.
 */
namespace Syrora.MpHal.HiidTransformationEngine.HiidInterfaceDefinitions;

using System.Collections.Generic;
using System.Xml.Linq;
using Syrora.MpHal.HardwareAbstractionInterfaces.DataTypes;

internal interface IHiidDefinitionCollection
{
    void Load(HiidInterfaceInfo hiidInterfaceInfo, XElement hiidMappings, int platformTargetUid);

    void Load(HiidInterfaceInfo hiidInterfaceInfo);

    HiidPropertyDefinition GetProperty(string path);

    HiidPropertyDefinition GetPropertyByChipPath(string path);

    string[] GetXbleKeys();

    string[] GetHiidKeys();

    IEnumerable<HiidPropertyDefinition> GetPropertyDefinitionsByGroup(string group);

    IEnumerable<HiidPropertyDefinition> GetPropertyDefinitions();
}
