using System.Globalization;
using System.Xml.Linq;
using DeviceLayer.Engines.Tests;
using Galmeria.Phoenix.Configuration.Composition;
using Microsoft.Extensions.DependencyInjection;
using Syrora.MpConfig;
using Syrora.MpConfig.Composition;

namespace Phoenix.BusinessLogic.Tests;

/// <summary>
/// The installed product models of the tests' instrument: given as tables, written as documents into a configuration
/// database (MpConfig) by MpConfig's own package writer (the device layer tests' ModelFixture) and read by MpConfig's
/// constants and variability model services (012) as the MpConfig composition (097) creates them. Constants become the
/// release package's ASTHI / CACP constants documents and the platform constants (FSPlatform); variations become the
/// variability model (FVM) and the program-template model (PTM, one template per user program template, each with the
/// table's PTM variations).
/// </summary>
internal static class ProductModels
{
    /// <summary>The production registers the tests' instrument model holds in its programs.</summary>
    internal static readonly XElement ProdRegsMap = XElement.Parse(
        "<ProdRegs><Units>" +
        "<Unit Name='FeedbackLimit' ProdRegsScope='Program'><Properties><Property Name='GainLimitFor0dBLoopgain' Type='VectorDouble'/>" +
        "<Property Name='LimitHasBeenMeasured' Type='Boolean'/></Properties></Unit>" +
        "<Unit Name='AntiFeedback' ProdRegsScope='Program'><Properties><Property Name='On' Type='String'/><Property Name='Mode' Type='String'/>" +
        "<Property Name='FeedbackLimit' Type='VectorDouble'/></Properties></Unit>" +
        "</Units><ProgramTemplateGroups><ProgramTemplateGroup><ProgramTemplate Name='PTM.Template.General'/><Units><Unit Link='FeedbackLimit'/><Unit Link='AntiFeedback'/></Units>" +
        "</ProgramTemplateGroup></ProgramTemplateGroups></ProdRegs>");

    /// <summary>The instrument model of the tests' instruments, which the configuration database holds.</summary>
    internal const string InternalInstrumentModel = "HIPC.InternalInstrumentModel.Alpha";

    internal static readonly Version ReleasePackageVersion = ModelFixture.ReleasePackageVersion;

    private const string UserProgramTemplates = "FVM.UserProgramTemplates";

    private const string Brand = "TestBrand";

    /// <summary>
    /// Registers MpConfig's constants, variability, instrument (HIPC) and hardware abstraction model services over a database
    /// holding the tables, and the fitting software's configuration (285: component configuration, feature toggles, end-user
    /// settings) reading the same database, as the program composes them. Component configuration documents are given by
    /// component and document name; the instrument model's property values by HIPC entity and property (attribute) name.
    /// </summary>
    internal static IServiceCollection AddProductModels(this IServiceCollection services, Dictionary<string, object> constants, Dictionary<string, string[]> variants,
        Dictionary<(string Component, string Document), XElement> components = null, XElement prodRegsMap = null, Dictionary<string, Dictionary<string, string>> hipcProperties = null,
        Action<ModelFixture> instrumentModel = null)
    {
        var model = new ModelFixture();
        Describe(model, constants, variants, components, prodRegsMap, hipcProperties, instrumentModel);

        // The fitting software's configuration (285) over the same database; its brand information provider (read by the
        // variability model) names the brand.
        model.Host = services => new Galmeria.Phoenix.Configuration.Composition.ContainerConfiguration().Configure(services);

        var store = model.Compose();
        return services.AddSingleton(store.GetRequiredService<IQueryConstantsModel>())
            .AddSingleton(store.GetRequiredService<IQueryVariabilityModel>())
            .AddSingleton(store.GetRequiredService<IQueryHipcModel>())
            .AddTransient(_ => store.GetRequiredService<IQueryHardwareAbstractionModel>())
            .AddSingleton(store.GetRequiredService<Galmeria.Phoenix.Configuration.ComponentConfiguration.IQueryComponentConfiguration>())
            .AddSingleton(store.GetRequiredService<Galmeria.Phoenix.Configuration.ComponentConfiguration.IQueryEndUserSettings>())
            .AddSingleton(store.GetRequiredService<Galmeria.Phoenix.Configuration.FeatureToggles.IQueryFeatureTogglesConfiguration>())
            .AddSingleton(_ => store.GetRequiredService<IDeviceDataUpdatePackageProvider>());
    }

    /// <summary>Writes the tables as the documents of a configuration database (see <see cref="AddProductModels"/>).</summary>
    internal static void Describe(ModelFixture model, Dictionary<string, object> constants, Dictionary<string, string[]> variants,
        Dictionary<(string Component, string Document), XElement> components = null, XElement prodRegsMap = null, Dictionary<string, Dictionary<string, string>> hipcProperties = null,
        Action<ModelFixture> instrumentModel = null)
    {
        model.ProdRegsMap = prodRegsMap ?? model.ProdRegsMap;
        // The tests' instruments carry no hardware-platform variation (removable speaker), and the constants model maps an
        // instrument to the platform whose variations it carries: the platform has none.
        model.HardwarePlatformVariations = Array.Empty<XElement>();
        foreach (var ((component, document), content) in components ?? new())
        {
            model.PackageDocuments.Add(("PlatformConfiguration", $"ComponentConfiguration.{component}.{document}", content));
        }

        // The instrument model's property values: one element per entity, its properties as attributes (values without the
        // property's name), in the generic model's HIPCProperties document.
        model.ReleaseDocuments["HIPCProperties"] = new XElement("HIPCProperties", new XElement("Properties",
            (hipcProperties ?? new()).Select(entity => new XElement(entity.Key.Split('.')[1], new XAttribute("Id", entity.Key),
                entity.Value.Select(property => new XAttribute(property.Key, property.Value))))));
        foreach (var group in constants.GroupBy(c => c.Key.Split('.')[0]))
        {
            var document = new XElement(group.Key, group.Select(c => Constant(c.Key.Split('.')[1], c.Value)));
            if (group.Key == "FSPlatform")
            {
                document.Add(new XAttribute("Version", "1.0"));
                model.FsPlatformConstants = document;
            }
            else if (group.Key == "CCP")
            {
                // The CCP constants are an optional concept of the generic model, one document for all platforms.
                model.OptionalConcepts.Add(group.Key);
                model.ReleaseDocuments[group.Key] = document;
            }
            else
            {
                // The hardware-platform constants are per platform: the model's platform HP1.
                model.ReleaseDocuments[group.Key == "ASTHI" ? group.Key : group.Key + ".HP1"] = document;
            }
        }

        var templates = variants.TryGetValue(UserProgramTemplates, out var user) ? user : Array.Empty<string>();
        model.ReleaseDocuments["FVM"] = new XElement("FVM",
            variants.Where(v => v.Key.StartsWith("FVM.", StringComparison.Ordinal) && v.Key != UserProgramTemplates).Select(v => Variation(v.Key, v.Value)),
            Variation("FVM.StandardProgramTemplates", templates));
        model.ReleaseDocuments["PTM"] = new XElement("PTM", templates.Select(template => new XElement("Template", new XAttribute("Id", template),
            Variation("PTM.ProgramCycle", new[] { "PTM.ProgramCycle.Standard" }),
            variants.Where(v => v.Key.StartsWith("PTM.", StringComparison.Ordinal)).Select(v => Variation(v.Key, v.Value)))));

        // The system variability model of the program's brand, which the program's brand information names.
        model.PackageDocuments.Add(("PlatformConfiguration", "BrandInfo", new XElement("BrandInfo", new XElement("ApplicationBrand", Brand))));
        model.PackageDocuments.Add(("FSVM", "FSVM." + Brand, new XElement("FSVM",
            variants.Where(v => v.Key.StartsWith("FSVM.", StringComparison.Ordinal)).Select(v => Variation(v.Key, v.Value)))));
        // The installed market (the default one) has the full portfolio selectable.
        model.PackageDocuments.Add(("PortfolioConfiguration", "AvailableMarkets", new XElement("AvailableMarkets", new XElement("Market", "DEFAULT"))));
        model.PackageDocuments.Add(("PortfolioConfiguration", "MarketPortfolioConfiguration.DEFAULT",
            new XElement("MarketPortfolioConfiguration", new XAttribute("FullPortfolioSelectable", "true"), new XElement("ConfigurableFeatures", "HIPC.Style"))));
        // A test's own description of the instrument model (styles, platform variations, acoustics) comes last.
        instrumentModel?.Invoke(model);
    }

    /// <summary>
    /// The instrument model of the tests' MiniRITE instruments: the style on the model's hardware platform HP1 (audiological
    /// style RITE, removable speaker, fitting levels 85 and 100) and its acoustics at both levels (a mould with the vents from closed
    /// (0.8 mm) to open and an open dome; no hook, tubing or attachment method to choose).
    /// </summary>
    internal static void MiniRite(ModelFixture model)
    {
        model.HardwarePlatformVariations =
        [
            PlatformVariation("HIPC.AudiologicalStyle", "HIPC.AudiologicalStyle.RITE"),
            PlatformVariation("HIPC.RemovableSpeaker", "HIPC.RemovableSpeaker.Yes"),
            PlatformVariation("HIPC.FittingLevel", "HIPC.FittingLevel.Level85", "HIPC.FittingLevel.Level100"),
        ];
        model.StyleRelations = new XElement("StyleRelations",
            new XElement("Style", new XAttribute("Id", "HIPC.Style.MiniRITE"), new XAttribute("Uid", ModelFixture.StyleUid),
                new XElement("AudiologicalStyle", new XAttribute("Id", "HIPC.AudiologicalStyle.RITE"),
                    new XElement("HardwarePlatform", new XAttribute("Id", "HIPC.HardwarePlatform.HP1"), new XAttribute("Uid", ModelFixture.HardwarePlatformUid)))));
        model.AcousticalModel = new XElement("AcousticalModel",
            new XElement("StyleRelations", new XElement("AudiologicalStyle", new XAttribute("Id", "HIPC.AudiologicalStyle.RITE"), new XAttribute("StyleCategory", "HIPC.StyleCategory.Standard"))),
            new XElement("HookRelations", new XElement("HookRelation",
                new[] { "HIPC.FittingLevel.Level85", "HIPC.FittingLevel.Level100" }.Select(level =>
                    new XElement("Dependency", new XAttribute("AudiologicalStyleId", "HIPC.AudiologicalStyle.RITE"), new XAttribute("FittingLevelId", level))),
                new XElement("Earpiece", new XAttribute("Id", "HIPC.Earpiece.Mould")),
                new XElement("Earpiece", new XAttribute("Id", "HIPC.Earpiece.OpenDome")))),
            new XElement("VentRelations", new XElement("Earpiece", new XAttribute("Id", "HIPC.Earpiece.Mould"),
                new[] { "HIPC.Vent.Vent0Point8mm", "HIPC.Vent.1mm", "HIPC.Vent.Vent1Point4mm", "HIPC.Vent.Vent1Point8mm", "HIPC.Vent.2mm", "HIPC.Vent.Vent2Point4mm", "HIPC.Vent.Vent3mm", "HIPC.Vent.Vent4mm", "HIPC.Vent.OpenVent" }.Select(vent => new XElement("Vent", new XAttribute("Id", vent))))),
            new XElement("TubingRelations"));
    }

    private static XElement PlatformVariation(string id, params string[] variants) =>
        new("Variation", new XAttribute("Id", id), new XElement("Variants", variants.Select(v => new XElement("Variant", new XAttribute("Id", v)))));

    /// <summary>
    /// A variation and its variants, written without the variation's prefix as the model documents name them (variants
    /// of another variation's scope name it as their source scope).
    /// </summary>
    private static XElement Variation(string variation, string[] variants)
    {
        var scope = variants.Select(variant => variant.Substring(0, variant.LastIndexOf('.'))).FirstOrDefault(prefix => prefix != variation);
        return new("Variation", new XAttribute("Id", variation.Split('.')[1]), new XAttribute("MultiSelection", variants.Length > 1 ? "true" : "false"),
            scope == null ? null : new XAttribute("SourceScope", scope),
            new XElement("Variants", variants.Select(variant => new XElement("Variant", new XAttribute("Id", variant.Split('.').Last())))));
    }

    /// <summary>A constant without dependencies: one value group.</summary>
    private static XElement Constant(string id, object value) => value switch
    {
        double[] vector => Constant(id, "VectorDouble", Vector(vector), vector.Length),
        // A matrix is written column by column (its Cols vectors of Rows values each).
        double[][] matrix => Constant(id, "MatrixDouble", "[" + string.Join(",", Enumerable.Range(0, matrix[0].Length).Select(column => Vector(matrix.Select(row => row[column])))) + "]",
            matrix[0].Length, matrix.Length),
        double number => Constant(id, "Double", number.ToString("R", CultureInfo.InvariantCulture), null),
        int number => Constant(id, "Int", number.ToString(CultureInfo.InvariantCulture), null),
        string text => Constant(id, "String", text, null),
        _ => throw new NotSupportedException(value.GetType().Name),
    };

    private static XElement Constant(string id, string type, string text, int? columns, int? rows = null) =>
        new("Constant", new XAttribute("Id", id), new XAttribute("Type", type),
            new XElement("ValueGroups", new XElement("ValueGroup", new XElement("Value", rows == null ? null : new XAttribute("Rows", rows), columns == null ? null : new XAttribute("Cols", columns), text))));

    private static string Vector(IEnumerable<double> values) => "[" + string.Join(",", values.Select(v => v.ToString("R", CultureInfo.InvariantCulture))) + "]";
}
