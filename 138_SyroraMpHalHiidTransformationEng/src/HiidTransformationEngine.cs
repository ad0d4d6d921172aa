/*
 * Converts HIID data between named properties, chip register values, JSON text and a flat byte
 * image. Each public call builds a definition collection for the version and platform target and
 * looks definitions up by property name or chip path; mapping definitions may call the crossbar
 * provider. The byte-image paths lay out the XBLE entries in document order, one physical block
 * per entry, so the byte array is those blocks joined in that order. Bytes become JSON through
 * TransformToHiidData, and JSON becomes bytes through ConvertToHiidData and TransformToChip.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Xml.Linq;
using Syrora.MpHal.HardwareAbstractionInterfaces;
using Syrora.MpHal.HearingInstrumentContracts;
using Syrora.MpHal.MetaxRuntimeModel;
using Syrora.MpHal.MetaxRuntimeModel.Physical;
using Syrora.MpHal.MetaxRuntimeModel.Util;

namespace Syrora.MpHal.HiidTransformationEngine;

internal class HiidTransformationEngine : IHiidTransformationEngine
{
    private readonly IHiidCollectionFactory hiidCollectionFactory;
    private readonly ICrossBarProvider crossBarProvider;
    private readonly IHiidModelProvider hardwareAbstractionModel;
    public HiidTransformationEngine(IHiidCollectionFactory hiidCollectionFactory, ICrossBarProvider crossBarProvider, IHiidModelProvider hardwareAbstractionModel)
    {
        this.hiidCollectionFactory = hiidCollectionFactory;
        this.crossBarProvider = crossBarProvider;
        this.hardwareAbstractionModel = hardwareAbstractionModel;
    }

    public IEnumerable<string> GetHiidKeys(Version version, int esPlatformTargetUid)
    {
        var definitions = hiidCollectionFactory.Create(version, esPlatformTargetUid);
        return definitions.GetHiidKeys();
    }

    private IEnumerable<string> GetXbleNames(Version version)
    {
        var hiidM = hardwareAbstractionModel.GetCompatibleHiidInterface(version);
        // Entry names are the Link attributes of the XBLEEntry elements in document order; that
        // order fixes the byte layout in both byte-array conversions.
        return hiidM.Document.Descendants("XBLEEntry").Select(xbleEntry => xbleEntry.Attribute("Link")?.Value).ToList();
    }

    public IEnumerable<string> GetHiidChipParameters(Version version, int esPlatformTargetUid)
    {
        var definitions = hiidCollectionFactory.Create(version, esPlatformTargetUid);

        var propertyDefinitions = definitions.GetPropertyDefinitions();
        // A property mapped to several registers contributes one name per register.
        return propertyDefinitions.SelectMany(p => p.MappingDefinition.RegisterNames);
    }

    public IEnumerable<string> GetHiidChipParametersByGroup(Version version, string @group, int esPlatformTargetUid)
    {
        var definitions = hiidCollectionFactory.Create(version, esPlatformTargetUid);

        var propertyDefinitions = definitions.GetPropertyDefinitionsByGroup(group);
        return propertyDefinitions.SelectMany(p => p.MappingDefinition.RegisterNames);
    }

    public IEnumerable<HiidChipParameter> TransformToChip(HiidData hiidData, int esPlatformTargetUid)
    {
        var definitions = hiidCollectionFactory.Create(hiidData.Version, esPlatformTargetUid);
        var registers = new List<HiidChipParameter>();
        foreach (var hiidProperty in hiidData.Properties)
        {
            var definition = definitions.GetProperty(hiidProperty.Key);
            // Properties with no definition for this version and platform are dropped without an
            // error.
            if (definition != null)
            {
                // One HIID property can yield several chip parameters, one per register its
                // mapping returns.
                registers.AddRange(definition.ToChip(hiidProperty.Value, crossBarProvider).Select(register => new HiidChipParameter { Name = register.Key, Value = register.Value }));
            }
        }
        return registers;
    }

    public IReadOnlyCollection<string> TransformToChipNames(Version version, IReadOnlyCollection<string> hiidPropertyNames, int esPlatformTargetUid)
    {
        var definitions = hiidCollectionFactory.Create(version, esPlatformTargetUid);

        var chipPropertyNames = new List<string>();
        foreach (var property in hiidPropertyNames)
        {
            var definition = definitions.GetProperty(property);
            if (definition != null)
            {
                chipPropertyNames.AddRange(definition.MappingDefinition.RegisterNames);
            }
        }
        return chipPropertyNames;
    }

    public HiidData TransformToHiidData(Version version, IReadOnlyDictionary<string, object> parameters, int esPlatformTargetUid)
    {
        var hiidDefinitionCollection = hiidCollectionFactory.Create(version, esPlatformTargetUid);
        // Several chip parameters can resolve to the same property; Distinct drops repeated
        // definitions, since ToDictionary would throw on a Name seen twice. Parameters that match
        // no definition give null and are filtered out below.
        var hiidPropertyDefinitions = parameters.Select(parameter => hiidDefinitionCollection.GetPropertyByChipPath(parameter.Key)).Distinct();

        return new HiidData
        {
            Version = version,
            Properties = hiidPropertyDefinitions
                .Where(propertyDefinition => propertyDefinition != null)
                .ToDictionary(
                    propertyDefinition => propertyDefinition.Name,
                    propertyDefinition => propertyDefinition.FromChip(parameters, crossBarProvider)),
        };
    }

    public string ConvertToJson(HiidData hiidData, bool indented = false)
    {
        ArgumentNullException.ThrowIfNull(hiidData);
        // Serializing needs no register mappings, so the collection is built without a platform
        // target.
        var hiidDefinitionCollection = hiidCollectionFactory.CreateWithoutMappings(hiidData.Version);

        var options = new JsonSerializerOptions();
        options.Converters.Add(new HiidDataConverter(hiidDefinitionCollection));
        return JsonSerializer.Serialize(hiidData, options);
    }

    public HiidData ConvertToHiidData(string hiidJson, int esPlatformTargetUid)
    {
        ArgumentNullException.ThrowIfNull(hiidJson);

        var parameters = new Dictionary<string, object>();

        using var jsonDocument = JsonDocument.Parse(hiidJson);
        // The JSON must contain HIIDConfiguration with HIID and MetaData.HIIDInterfaceVersion, or
        // GetProperty throws; the version in the JSON, not a caller argument, selects the
        // definitions.
        var hiid = jsonDocument.RootElement.GetProperty("HIIDConfiguration").GetProperty("HIID");
        var hiidVersion = Version.Parse(jsonDocument.RootElement.GetProperty("HIIDConfiguration").GetProperty("MetaData").GetProperty("HIIDInterfaceVersion").GetString());

        var hiidDefinitionCollection = hiidCollectionFactory.Create(hiidVersion, esPlatformTargetUid);

        foreach (var propertyGroup in hiid.EnumerateObject())
        {
            foreach (var propertyValue in propertyGroup.Value.EnumerateObject())
            {
                // Keys join the group and property names, so group A with property B gives
                // "HIID.A.B".
                var propertyName = $"HIID.{propertyGroup.Name}.{propertyValue.Name}";

                var propertyDefinition = hiidDefinitionCollection.GetProperty(propertyName);
                // An unknown property name yields a null definition here and is skipped.
                if (propertyDefinition == null)
                {
                    continue;
                }
                var value = propertyDefinition.FromJson(propertyValue);
                // Add throws if the same key is met twice, as with a property name repeated inside
                // one group.
                parameters.Add(propertyName, value);
            }
        }

        return new HiidData
        {
            Version = hiidVersion,
            Properties = parameters
        };
    }

    public string ConvertToJson(Version hiidVersion, int esPlatformTargetUid, byte[] hiidData, bool indented = false)
    {
        ArgumentNullException.ThrowIfNull(hiidData);
        var memoryMap = hardwareAbstractionModel.GetHiidMemoryMap(hiidVersion, esPlatformTargetUid);

        // The memory map for this version and platform is expanded into its variables, from which
        // each entry's block is built.
        var memoryMapManager = new MemoryMapManager(new XDocument(memoryMap));
        var m = memoryMapManager.CreateMemoryMapContainer();

        var dietEntryNames = GetXbleNames(hiidVersion);

        var variables = new List<IVariable>();
        var memoryCollection = new PhysicalMemoryCollection();


        int byteOffset = 0;
        foreach (var dietEntryName in dietEntryNames)
        {
            // Variables belong to an entry by the second dot-separated segment of their path, so
            // "X.Entry.Y" belongs to Entry; a path with no dot throws IndexOutOfRangeException.
            var itemVariables = m.Where(v => v.Path.Split('.')[1] == dietEntryName).ToArray();
            // With transferValues false only the block layout is built; Single requires each
            // entry's variables to form exactly one block.
            var memoryBlock= itemVariables.TransferLogicalToPhysical(transferValues: false, activate: false).Single();
            var byteArray = new byte[memoryBlock.Length];
            // Entries are read one after another: with blocks of 4 and 6 bytes, the first takes
            // bytes 0 to 3 and the second bytes 4 to 9. BlockCopy throws if hiidData is shorter
            // than the blocks together; extra trailing bytes are ignored.
            System.Buffer.BlockCopy(hiidData, byteOffset, byteArray, 0, byteArray.Length);
            byteOffset += memoryBlock.Length;
            memoryBlock.InitializeDataBuffer(byteArray);
            memoryCollection.AddBlock(memoryBlock);
            variables.AddRange(itemVariables);
        }

        // Values are decoded from the filled blocks into the variables, then flattened into the
        // path-to-value dictionary that TransformToHiidData expects.
        variables.TransferPhysicalToLogical(memoryCollection);

        var dictionary = variables.ConvertToDictionary();

        var hiidDataObject = TransformToHiidData(hiidVersion, dictionary, esPlatformTargetUid);
        return ConvertToJson(hiidDataObject,indented);
    }

    public byte[] ConvertToHiidDataByteArray(string hiidJson, int esPlatformTargetUid)
    {
        var hiidDataObject = ConvertToHiidData(hiidJson, esPlatformTargetUid);
        var hiidVersion = hiidDataObject.Version;
        var memoryMap = hardwareAbstractionModel.GetHiidMemoryMap(hiidVersion, esPlatformTargetUid);

        var memoryMapManager = new MemoryMapManager(new XDocument(memoryMap));
        var m = memoryMapManager.CreateMemoryMapContainer();

        var chipParams = TransformToChip(hiidDataObject, esPlatformTargetUid);

        foreach (var chipParam in chipParams)
        {
            // Chip parameters whose name matches no variable in the memory map are skipped.
            if (m.TrySelectVariable(chipParam.Name, out var variable))
            {
                variable.SetPrimValue(chipParam.Value);
            }
        }

        var fullMemory = new List<byte>();
        var dietEntryNames = GetXbleNames(hiidVersion);
        foreach (var dietEntryName in dietEntryNames)
        {
            var itemVariables = m.Where(v => v.Path.Split('.')[1] == dietEntryName).ToArray();
            // Unlike reading, the variable values are carried into the block; each entry must still reduce to a single
            // block.
            var memoryBlock= itemVariables.TransferLogicalToPhysical(transferValues: true, activate: false).Single();
            // Cells are appended in entry order, giving the same offsets that the byte-to-JSON
            // conversion reads back.
            var byteData = memoryBlock.Cells.Select(c => c.Value);
            fullMemory.AddRange(byteData);
        }
        return fullMemory.ToArray();
    }

}
