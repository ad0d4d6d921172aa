/*
 * Loads UTL service contracts from XML resources embedded in this assembly, keeping only resources
 * whose names start with this namespace. Each resource is parsed into a contract whose name, hex
 * service id and version come from attributes of the provider element, with the whole XML kept as
 * the document.
 */
using System.Reflection;
using System.Xml.Linq;
using Syrora.MpHal.HardwareAbstractionInterfaces.DataTypes;

namespace Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Infrastructure.UtlContractsOverride;

internal sealed class ContractLoader : IContractLoader
{
    public IEnumerable<UtlServiceContract> LoadAllContracts()
    {
        var assembly = typeof(ContractLoader).Assembly;

        // The prefix is assembled from nameof parts, so it equals
        // "Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Infrastructure.UtlContractsOverride.".
        return assembly.GetManifestResourceNames()
            .Where(n => n.StartsWith(nameof(Syrora) + '.' + nameof(OneApp) + '.' + nameof(Lib) + '.'
                                                   + nameof(Hal) + '.' + nameof(Wrapper) + '.' + nameof(RemoteControl) + '.'
                                                   + nameof(Infrastructure) + '.' + nameof(UtlContractsOverride) + '.'))
            .Select(name => LoadContract(assembly, name))
            .WithValue();
    }

    private UtlServiceContract? LoadContract(Assembly assembly, string? contractName)
    {
        // A name with no resource stream yields null instead of throwing.
        using var stream = assembly.GetManifestResourceStream(contractName);
        if (stream is not null)
        {
            using var reader = new StreamReader(stream);
            return ParseUtlContract(XElement.Parse(reader.ReadToEnd()));
        }

        return null;
    }

    private UtlServiceContract? ParseUtlContract(XElement document)
    {
        var identification = new UtlServiceIdentification
        {
            ServiceName = ParseName(document),
            ServiceId = ParseServiceId(document),
            Version = ParseVersion(document)
        };

        return new UtlServiceContract { Identification = identification, Document = document };
    }

    private string ParseName(XElement document)
    {
        return ParseAttribute(document, "name");
    }

    private uint ParseServiceId(XElement document)
    {
        // The id is read as hexadecimal, so "1A" becomes 26.
        return Convert.ToUInt32(ParseAttribute(document, "serviceId"), 16);
    }

    private Version ParseVersion(XElement document)
    {
        return Version.Parse(ParseAttribute(document, "version"));
    }

    private string ParseAttribute(XElement document, string name)
    {
        // A missing provider element or attribute causes a NullReferenceException here.
        return document.Element("provider")!.Attribute(name)!.Value;
    }
}
