/*
 * Resolves HIID data structures for a given HIID version through the injected chip configuration
 * artifacts. The factory keeps no state of its own beyond that dependency, so every call delegates
 * lookup or creation to the configuration.
 */
using Syrora.MpHal.HardwareAbstractionInterfaces.DataTypes;
using Syrora.MpHal.MetaxRuntimeModel;
using Syrora.MpHal.Ninjago.Logical;
using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace Syrora.MpHal.ChipService;

internal class HiidFactory : IHiidFactory
{
    private readonly IChipConfigurationArtifacts chipConfiguration;

    public HiidFactory(IChipConfigurationArtifacts chipConfiguration)
    {
        this.chipConfiguration = chipConfiguration;
    }

    public IMemoryMapContainer CreateHiidMemoryMapContainer(Version version, int esPlatformTargetUid = -1)
    {
        // The manager is looked up by version and target UID, or created on first use; a fresh
        // container is then built from it on each call.
        IMemoryMapManager manager = chipConfiguration.GetOrAddHiidMemoryMapManager(version, esPlatformTargetUid);
        return manager.CreateMemoryMapContainer();
    }

    public IEnumerable<string> GetHiidDietEntries(Version version)
    {
        HiidInterfaceInfo compatibleHiidInterface = chipConfiguration.GetOrAddCompatibleHiidInterface(version);

        XElement entriesDocument = compatibleHiidInterface.Document;
        List<string> diets = new List<string>();
        // Descendants searches every depth, so nested XBLEEntry elements are included in document
        // order; an entry without a Link attribute throws at the null-forgiving access.
        foreach (XElement child in entriesDocument.Descendants("XBLEEntry"))
        {
            diets.Add(child.Attribute("Link")!.Value);
        }
        return diets;
    }
    public bool IsCompatible(Version version, out Version compatibleVersion)
    {
        var compatibleHiidInterface = chipConfiguration.GetOrAddCompatibleHiidInterface(version);
        // A null interface means no compatible HIID interface exists; the out value is then 0.0.
        if (compatibleHiidInterface is null)
        {
            compatibleVersion = new Version(0, 0);
            return false;
        }
        // The reported version is the interface's own and may differ from the requested one.
        compatibleVersion = compatibleHiidInterface.Version;
        return true;
    }

}
