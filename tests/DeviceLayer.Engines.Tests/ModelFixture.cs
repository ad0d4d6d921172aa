using System.IO.Compression;
using System.Security.Cryptography;
using System.Xml.Linq;
using Microsoft.Extensions.DependencyInjection;
using Syrora.MpConfig.Composition;
using Syrora.MpConfig.Core;
using Syrora.MpHal.HardwareAbstractionInterfaces.DataTypes;

namespace DeviceLayer.Engines.Tests;

/// <summary>
/// Small hand-made instrument model, written into a configuration database (MpConfig) in a
/// temporary folder through MpConfig's own package writer, and the device layer composed over it
/// the way the programs compose it (MpConfig composition, 120 common + 087 extensions): the engines
/// read the model through the bridge providers (133). The product's document key is not shipped,
/// so the store is written and read with a key made for the test run.
/// </summary>
internal sealed class ModelFixture
{
    public const uint GenericModelUid = 7;
    public const uint InternalInstrumentModelUid = 101;
    public const uint HardwarePlatformUid = 3;
    public const uint InternalInstrumentBrandUid = 2;
    public const uint StyleUid = 501;
    public static readonly Version ReleasePackageVersion = new(1, 2, 3);

    private const string GenericModel = "HIPC.GenericModel.GM7";
    private const string EsPlatformTarget = "ES1";

    /// <summary>
    /// The HIID properties that name this model's release package, hardware platform and instrument model.
    /// </summary>
    public static Dictionary<string, object> Identity() => new()
    {
        ["HIID.EIMGenericModelKey.GenericModel"] = GenericModelUid,
        ["HIID.PlatformVersionInfo.ReleasePackageVersion"] = ReleasePackageVersion,
        ["HIID.EIMProductModelKey.InternalInstrumentModel"] = InternalInstrumentModelUid,
        ["HIID.EIMHardwarePlatformConfigurationKey.HardwarePlatformConfiguration"] = HardwarePlatformUid,
    };

    public XElement EffectsInterface { get; set; } = new("EffectsInterface");
    public XElement EffectsTransformations { get; set; } = new("EffectsTransformations");
    public XElement[] HwTransformationParts { get; set; } = [];
    public XElement ProdRegsMap { get; set; }
    public ProdRegsTransformationsPackage ProdRegsTransformations { get; set; }
    public HiidInterfaceInfo HiidInterface { get; set; }
    public XElement HiidMappings { get; set; }
    public XElement RuntimeMemoryMap { get; set; }
    public XElement RuntimeCommandMap { get; set; }
    public XElement DefaultProductionSettings { get; set; }
    public Version RuntimeCommandMapVersion { get; set; } = new(1, 0);
    public XElement ActionsInterface { get; set; }
    public XElement ActionsBindings { get; set; }
    public XElement[] ActionWorkflows { get; set; } = [];
    public XElement HiidMemoryMap { get; set; }
    public XElement DefaultProductionEffects { get; set; }
    public XElement[] HiidReaders { get; set; } = [];
    public XElement[] HiidWriters { get; set; } = [];

    /// <summary>
    /// Further documents of the release package, by document id (e.g. "ASTHI", "CACP.HP1", "FVM", "PTM": the constants,
    /// variability and program-template models).
    /// </summary>
    public Dictionary<string, XElement> ReleaseDocuments { get; } = new();

    /// <summary>Further optional concepts the generic model supports (e.g. "CCP", whose constants document the release package holds).</summary>
    public List<string> OptionalConcepts { get; } = new();

    /// <summary>The platform constants (package FSPlatformConstants 1.0, which the generic model names), if any.</summary>
    public XElement FsPlatformConstants { get; set; }

    /// <summary>
    /// Documents of further packages, by package name and document id, without version (e.g. the brand information and
    /// the brand's system variability model, FSVM).
    /// </summary>
    public List<(string Package, string Id, XElement Document)> PackageDocuments { get; } = new();

    /// <summary>
    /// The variations of the model's hardware platform HP1 in its generic model document (by default those of
    /// <see cref="RemovableSpeakerVariations"/>).
    /// </summary>
    public XElement[] HardwarePlatformVariations { get; set; } = RemovableSpeakerVariations();

    /// <summary>Hardware-platform variations of a removable speaker with one fitting level.</summary>
    public static XElement[] RemovableSpeakerVariations() =>
    [
        Variation("HIPC.RemovableSpeaker", "HIPC.RemovableSpeaker.Yes"),
        Variation("HIPC.FittingLevel", "HIPC.FittingLevel.Level85"),
    ];

    /// <summary>
    /// The model's acoustical model, a document of the release package: its audiological styles and their style categories,
    /// and the earpieces of a style at a fitting level (one dome, no hook, vent or tubing to choose).
    /// </summary>
    public XElement AcousticalModel { get; set; } = new("AcousticalModel",
        new XElement("StyleRelations", new XElement("AudiologicalStyle", new XAttribute("Id", "HIPC.AudiologicalStyle.RIC"), new XAttribute("StyleCategory", "HIPC.StyleCategory.Standard"))),
        new XElement("HookRelations", new XElement("HookRelation",
            new XElement("Dependency", new XAttribute("AudiologicalStyleId", "HIPC.AudiologicalStyle.RIC"), new XAttribute("FittingLevelId", "HIPC.FittingLevel.Level85")),
            new XElement("Earpiece", new XAttribute("Id", "HIPC.Earpiece.Dome")))),
        new XElement("VentRelations"),
        new XElement("TubingRelations"));

    /// <summary>The styles (package StyleRelations): an audiological style on the hardware platforms it is made on.</summary>
    public XElement StyleRelations { get; set; } = new("StyleRelations",
        new XElement("Style", new XAttribute("Id", "HIPC.Style.RIC"), new XAttribute("Uid", StyleUid),
            new XElement("AudiologicalStyle", new XAttribute("Id", "HIPC.AudiologicalStyle.RIC"),
                new XElement("HardwarePlatform", new XAttribute("Id", "HIPC.HardwarePlatform.HP1"), new XAttribute("Uid", HardwarePlatformUid)))));

    /// <summary>The model's platform generation (the generic model's metadata), if any.</summary>
    public Version Generation { get; set; }

    public Action<IServiceCollection> Host { get; set; }

    /// <summary>The host program's container over the composed services (the fitting software's DryIoc); else Microsoft DI's provider.</summary>
    public Func<IServiceCollection, IServiceProvider> Container { get; set; }

    /// <summary>
    /// Writes the model into a new configuration database and composes the device layer over it.
    /// </summary>
    public IServiceProvider Compose()
    {
        // The database lies in the "ConfigurationData" folder of the common application data folder, where the
        // fitting software's address provider (285) looks for it too.
        var common = Directory.CreateTempSubdirectory("mpconfig").FullName;
        var folder = Directory.CreateDirectory(Path.Combine(common, "ConfigurationData")).FullName;
        AppDomain.CurrentDomain.ProcessExit += (_, _) =>
        {
            Microsoft.Data.Sqlite.SqliteConnection.ClearAllPools();
            try { Directory.Delete(common, true); } catch (IOException) { }
        };
        var services = new ServiceCollection();
        services.AddSingleton<IServiceConfigurationProvider>(new Settings(common, folder));
        Syrora.MpConfig.Composition.ContainerConfiguration.Configure(services);
        services.AddOrReplaceSingleton<IDecrypter>(_ => new TestDecrypter(), "MpConfig");
        new Syrora.MpHal.Composition.Common.ContainerConfiguration().Configure(services);
        new Syrora.MpHal.Composition.Extensions.ContainerConfiguration().Configure(services);
        Host?.Invoke(services);
        // The fitting software's configuration (285) reads the same database as its "PhoenixConfig" instance.
        services.AddOrReplaceSingleton<IDecrypter>(_ => new TestDecrypter(), "PhoenixConfig");
        var provider = Container?.Invoke(services) ?? services.BuildServiceProvider();

        var writer = provider.GetRequiredService<IConfigurationBackendUpdaterService>("MpConfig");
        foreach (var package in Packages())
        {
            var result = writer.AddPackage(new ZipArchive(new MemoryStream(package)));
            if (result.Status != AddPackageStatus.Success)
            {
                throw new InvalidOperationException($"Package not added: {result.Status} {result.Message} {result.RelatedException}");
            }
        }
        return provider;
    }

    /// <summary>
    /// The base configuration (portfolio, hardware values, HIID interface versions, the installed
    /// service contracts: the instrument's session service 0x02000001 1.0, its detect-info service 0x02000004 1.0 with
    /// its version and detect-info operations, whose outputs are CBOR, and its firmware update service dfu_server
    /// 0x0200000A 1.0 with the operation that opens the update session), the release package
    /// of the generic model and the HIID package.
    /// </summary>
    private IEnumerable<byte[]> Packages()
    {
        yield return Package("HearingSystemConfiguration", null, "1.0",
            Document("FullPortfolio", "", new XElement("FullPortfolio",
                new XElement("GenericModel", new XAttribute("Id", GenericModel), new XAttribute("HearingDeviceType", "HI"),
                    new XElement("InternalInstrumentModel", new XAttribute("Id", "HIPC.InternalInstrumentModel.Alpha"), new XAttribute("Uid", InternalInstrumentModelUid),
                        new XElement("InternalInstrumentFamily", new XAttribute("Id", "HIPC.InternalInstrumentFamily.Alpha")),
                        new XElement("InternalInstrumentBrand", new XAttribute("Id", "HIPC.InternalInstrumentBrand.Beta"), new XAttribute("Uid", InternalInstrumentBrandUid)),
                        new XElement("ReleasePackage", new XAttribute("ReleasePackageVersion", ReleasePackageVersion)))))),
            Document("HardwareValues", "", new XElement("HardwareValues",
                new XElement("HIPC.GenericModel", new XAttribute("Id", GenericModel), new XAttribute("Uid", GenericModelUid)),
                new XElement("HIPC.HardwarePlatform", new XAttribute("Id", "HIPC.HardwarePlatform.HP1"), new XAttribute("Uid", HardwarePlatformUid)))),
            Document("HiidInterfaceVersions", "", new XElement("HiidInterfaceVersions",
                HiidInterface == null ? null : new XElement("HiidInterfaceVersion", new XAttribute("Version", HiidInterface.Version)))),
            Document("UtlServiceContracts.InstalledContracts", "", new XElement("UtlServiceContracts",
                new XElement("Service", new XAttribute("Name", "detect_info"), new XAttribute("Id", "02000004"), new XElement("Version", "1.0")),
                new XElement("Service", new XAttribute("Name", "session"), new XAttribute("Id", "02000001"), new XElement("Version", "1.0")),
                new XElement("Service", new XAttribute("Name", "dfu_server"), new XAttribute("Id", "0200000A"), new XElement("Version", "1.0")))),
            Document("UtlServiceContracts.session", "1.0", XElement.Parse(SessionContract)),
            Document("UtlServiceContracts.dfu_server", "1.0", XElement.Parse(
                "<contract><provider name=\"dfu_server\" serviceId=\"33554442\">" +
                "<protocol name=\"open_update_session\"><opcode value=\"0x01\" codec=\"UTL\" /><input slotName=\"update_token\" valueType=\"Binary\" />" +
                "<input slotName=\"private_client_token\" valueType=\"Int\" /><input slotName=\"last_update_time\" valueType=\"Binary\" />" +
                "<input slotName=\"software_application_id\" valueType=\"Int\" /><input slotName=\"serial_number\" valueType=\"Int\" /></protocol>" +
                "</provider></contract>")),
            Document("UtlServiceContracts.detect_info", "1.0", XElement.Parse(
                "<contract><provider name=\"detect_info\" serviceId=\"33554436\"><protocol name=\"get_version\"><opcode value=\"0x01\" codec=\"UTL\" />" +
                "<output slotName=\"data\" valueType=\"Binary\" /><decoder firstStep=\"data\"><step stepName=\"data\" action=\"getDataBinary\" targetSlot=\"data\" /></decoder>" +
                "</protocol><protocol name=\"get_detect_info\"><opcode value=\"0x00\" codec=\"UTL\" />" +
                "<output slotName=\"data\" valueType=\"Binary\" /><decoder firstStep=\"data\"><step stepName=\"data\" action=\"getDataBinary\" targetSlot=\"data\" /></decoder>" +
                "</protocol></provider></contract>")));

        var release = new List<(XElement, IEnumerable<(string, XElement)>)>
        {
            Document("GenericModel", null, Model(new XElement("GenericModel", new XAttribute("Id", GenericModel), new XAttribute("Uid", GenericModelUid), new XAttribute("Version", "1"),
                new XElement("DocumentVersions",
                    new XElement("HiidInterface", new XAttribute("Version", HiidInterface?.Version ?? new Version(1, 0))),
                    new XElement("ProdRegsMap", new XAttribute("Version", "1.0")),
                    new XElement("RuntimeMemoryMap", new XAttribute("HardwarePlatform", "HIPC.HardwarePlatform.HP1"), new XAttribute("Version", RuntimeMemoryMap?.Attribute("version")?.Value ?? "1.0")),
                    new XElement("RuntimeCommandMap", new XAttribute("HardwarePlatform", "HIPC.HardwarePlatform.HP1"), new XAttribute("Version", RuntimeCommandMapVersion)),
                    FsPlatformConstants == null ? null : new XElement("FSPlatformConstants", new XAttribute("Version", "1.0"))),
                new XElement("HardwarePlatforms",
                    new XElement("HardwarePlatform", new XAttribute("Id", "HIPC.HardwarePlatform.HP1"), new XAttribute("Uid", HardwarePlatformUid), new XAttribute("Version", "1"),
                        new XElement("EsPlatformTarget", new XAttribute("Id", EsPlatformTarget)),
                        new XElement("SecondaryEsPlatformTargets",
                            new XElement("SecondaryEsPlatformTarget", new XAttribute("Id", EsPlatformTarget), new XAttribute("ApplicationType", "Runtime"))),
                        HardwarePlatformVariations)),
                new XElement("OptionalConceptsSupported", new XElement("HWTransformationsPackage"), OptionalConcepts.Select(concept => new XElement(concept)))))),
            Document("EffectsInterface", null, Model(EffectsInterface)),
            Document("EffectsTransformations." + EsPlatformTarget, null, Model(EffectsTransformations)),
            Collection("EffectsDataflows." + EsPlatformTarget),
            Collection("EffectsWorkers." + EsPlatformTarget),
            Collection("HWTransformationsPackage",
                [new XElement("HWTransformationPackage", new XAttribute("Version", "5.0"), Metadata()),
                 .. HwTransformationParts.Select(p => Renamed(p, "HWTransformationPart"))]),
        };
        if (RuntimeMemoryMap != null)
        {
            release.Add(Document("RuntimeMemoryMap." + EsPlatformTarget, null, Model(RuntimeMemoryMap)));
            release.Add(Document("RuntimeCommandMap." + EsPlatformTarget, null, Model(RuntimeCommandMap)));
            release.Add(Document("DefaultProductionSettings.HP1", null, Model(DefaultProductionSettings)));
        }
        if (DefaultProductionEffects != null)
        {
            release.Add(Document("DefaultProductionEffectsConfiguration.HP1", null, Model(DefaultProductionEffects)));
        }
        if (ActionsInterface != null)
        {
            release.Add(Document("ActionsInterface", null, Model(ActionsInterface)));
            release.Add(Document("ActionsBindings." + EsPlatformTarget, null, Model(ActionsBindings)));
            release.Add(Collection("ActionsHelpers." + EsPlatformTarget));
            release.Add(Collection("ActionsWorkflows." + EsPlatformTarget, [.. ActionWorkflows.Select(Model)]));
        }
        if (ProdRegsMap != null)
        {
            release.Add(Document("ProdRegsMap", null, Model(ProdRegsMap)));
        }
        if (ProdRegsTransformations != null)
        {
            release.Add(Document("ProdRegsTransformations", null, Model(new XElement("ProdRegsTransformations",
                    new XElement("TransformationParts", new XAttribute("PackageVersion", ProdRegsTransformations.PackageVersion),
                        ProdRegsTransformations.TransformationParts.Select(p => new XElement("TransformationPart", p.Attribute("Name"))))))));
            release.Add(Collection("ProdRegsTransformationsPackage",
                [ProdRegsTransformations.ScopeTranslation, .. ProdRegsTransformations.TransformationParts.Select(p => Renamed(p, "ProdRegsTransformationPart"))]));
        }
        if (AcousticalModel != null)
        {
            release.Add(Document("AcousticalModel", null, Model(AcousticalModel)));
        }
        release.AddRange(ReleaseDocuments.Select(d => Document(d.Key, null, Model(d.Value))));
        yield return Package("GM7", null, ReleasePackageVersion.ToString(), [.. release]);
        if (StyleRelations != null)
        {
            yield return Package("StyleRelations", null, "1.0", Document("StyleRelations", "", StyleRelations));
        }
        if (FsPlatformConstants != null)
        {
            yield return Package("FSPlatformConstants", null, "1.0", Document("FSPlatformConstants", null, FsPlatformConstants));
        }
        foreach (var package in PackageDocuments.GroupBy(d => d.Package))
        {
            yield return Package(package.Key, null, "1.0", [.. package.Select(d => Document(d.Id, "", d.Document))]);
        }

        if (HiidInterface != null)
        {
            yield return Package("HiidPackage", null, HiidInterface.Version.ToString(),
            [
                Document("HiidInterface", null, HiidInterface.Document),
                Document("ESPlatformTargets", null, new XElement("ESPlatformTargets",
                    new XElement("ESPlatformTarget", new XAttribute("Id", EsPlatformTarget), new XAttribute("Uid", 0)))),
                Document("HiidMappings." + EsPlatformTarget, null, HiidMappings),
                .. HiidMemoryMap == null ? [] : new[] { Document("HiidMemoryMap." + EsPlatformTarget, null, HiidMemoryMap) },
                Collection("HiidReaders." + EsPlatformTarget, HiidReaders),
                Collection("HiidWriters." + EsPlatformTarget, HiidWriters),
            ]);
        }
    }

    /// <summary>
    /// The UTL session service 0x02000001: open session (its type in 8 bits), close session, open transaction pipeline,
    /// verify instrument (serial number 32 bits, session required 1 bit, 7 bits), start transaction (id 16 bits, type 8
    /// bits) and commit transaction (id 16 bits).
    /// </summary>
    private const string SessionContract = """
        <contract>
          <provider name="session" serviceId="33554433">
            <protocol name="open_session">
              <opcode value="0x01" codec="UTL" />
              <input slotName="session_type" valueType="Int" />
              <input slotName="private_token_key" valueType="Int" />
              <input slotName="session_time" valueType="Int" />
              <input slotName="application_id" valueType="Int" />
              <input slotName="application_version_major" valueType="Int" />
              <input slotName="application_version_minor" valueType="Int" />
              <input slotName="application_version_revision" valueType="Int" />
              <encoder firstStep="type">
                <step stepName="type" action="putDataUInt"><argument value="8" valueType="Int" /><argument sourceSlot="session_type" /></step>
              </encoder>
            </protocol>
            <protocol name="close_session"><opcode value="0x02" codec="UTL" /></protocol>
            <protocol name="open_transaction_pipeline"><opcode value="0x03" codec="UTL" /></protocol>
            <protocol name="start_transaction">
              <opcode value="0x05" codec="UTL" />
              <input slotName="id" valueType="Int" />
              <input slotName="transaction_type" valueType="Int"><enumeration name="COMMAND" value="5" /></input>
              <encoder firstStep="id">
                <step stepName="id" action="putDataUInt" nextStep="type"><argument value="16" valueType="Int" /><argument sourceSlot="id" /></step>
                <step stepName="type" action="putDataUInt"><argument value="8" valueType="Int" /><argument sourceSlot="transaction_type" /></step>
              </encoder>
            </protocol>
            <protocol name="commit_transaction">
              <opcode value="0x06" codec="UTL" />
              <input slotName="id" valueType="Int" />
              <encoder firstStep="id">
                <step stepName="id" action="putDataUInt"><argument value="16" valueType="Int" /><argument sourceSlot="id" /></step>
              </encoder>
            </protocol>
            <protocol name="verify_instrument">
              <opcode value="0x04" codec="UTL" />
              <input slotName="require_controlled_state" valueType="Boolean" />
              <input slotName="serial_number" valueType="Int" />
              <encoder firstStep="serial">
                <step stepName="serial" action="putDataInt" nextStep="required"><argument value="32" valueType="Int" /><argument sourceSlot="serial_number" /></step>
                <step stepName="required" action="putDataBoolean" nextStep="padding"><argument sourceSlot="require_controlled_state" /></step>
                <step stepName="padding" action="putDataUInt"><argument value="7" valueType="Int" /><argument value="0" valueType="Int" /></step>
              </encoder>
            </protocol>
          </provider>
        </contract>
        """;

    private static XElement Variation(string id, params string[] variants) =>
        new("Variation", new XAttribute("Id", id), new XElement("Variants", variants.Select(v => new XElement("Variant", new XAttribute("Id", v)))));

    private XElement Metadata() => new("Configuration.Metadata",
        new XElement("GenericModel", GenericModel), new XElement("ReleasePackageVersion", ReleasePackageVersion),
        Generation == null ? null : new XElement("Generation", Generation));

    /// <summary>A document of the release package carries the model and release it belongs to.</summary>
    private XElement Model(XElement document)
    {
        var copy = new XElement(document);
        copy.AddFirst(Metadata());
        return copy;
    }

    private static XElement Renamed(XElement document, string name) => new(document) { Name = name };

    private static (XElement index, IEnumerable<(string, XElement)> entries) Document(string id, string version, XElement document)
        => (new XElement("Document", id + ".xml", new XAttribute("Id", id), version == null ? null : new XAttribute("Version", version)), [(id + ".xml", document)]);

    private static (XElement index, IEnumerable<(string, XElement)> entries) Collection(string id, params XElement[] documents)
        => (new XElement("DocumentCollection", id, new XAttribute("Id", id)), documents.Select((d, i) => ($"{id}/{i}.xml", d)));

    /// <summary>
    /// A package archive as the package server ships it: index.xml naming the package and its
    /// documents, one entry per document.
    /// </summary>
    private static byte[] Package(string name, string category, string version, params (XElement index, IEnumerable<(string, XElement)> entries)[] artifacts)
    {
        using var stream = new MemoryStream();
        using (var zip = new ZipArchive(stream, ZipArchiveMode.Create))
        {
            Write(zip, "index.xml", new XElement("Index", new XAttribute("PackageName", name), new XAttribute("PackageVersion", version),
                category == null ? null : new XAttribute("PackageCategory", category),
                new XElement("ReferencedDocuments", artifacts.Select(a => a.index))));
            foreach (var (entry, document) in artifacts.SelectMany(a => a.entries))
            {
                Write(zip, entry, document);
            }
        }
        return stream.ToArray();
    }

    private static void Write(ZipArchive zip, string name, XElement document)
    {
        using var entry = zip.CreateEntry(name).Open();
        document.Save(entry);
    }

    /// <summary>The database's folders; the override folder is the program's (its "ConfigurationData" beside it).</summary>
    private sealed class Settings(string common, string folder) : IServiceConfigurationProvider
    {
        public string LookupValue(string key) => key switch { "ConfigurationDataPath" => folder, "CommonApplicationData" => common,
            "ConfigurationDataOverridePath" => Path.Combine(AppContext.BaseDirectory, "ConfigurationData"), _ => null };
    }

    /// <summary>AES-CBC with the IV in front, as the product's decrypter lays documents out.</summary>
    private sealed class TestDecrypter : IDecrypter
    {
        private static readonly byte[] Key = RandomNumberGenerator.GetBytes(32);

        public Stream Decrypt(Stream encrypted)
        {
            using var ms = new MemoryStream();
            encrypted.CopyTo(ms);
            return new MemoryStream(Decrypt(ms.ToArray()));
        }

        public byte[] Decrypt(byte[] encrypted)
        {
            using var aes = Aes.Create();
            aes.Key = Key;
            return aes.DecryptCbc(encrypted.AsSpan(16), encrypted.AsSpan(0, 16));
        }

        public byte[] Encrypt(byte[] plain)
        {
            using var aes = Aes.Create();
            aes.Key = Key;
            aes.GenerateIV();
            return aes.IV.Concat(aes.EncryptCbc(plain, aes.IV)).ToArray();
        }
    }
}
