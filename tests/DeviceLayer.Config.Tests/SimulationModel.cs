using System.Globalization;
using System.Xml.Linq;
using DeviceLayer.Engines.Tests;
using Syrora.MpHal.HardwareAbstractionInterfaces.DataTypes;

namespace DeviceLayer.Config.Tests;

/// <summary>
/// A small instrument model for device simulation, made from what the simulation manager and the
/// transformation engines read: the effects interface (effect scopes and states), the factory
/// effect configuration, a production-register map whose tinnitus unit selects the state of the
/// TinnitusShapingLevel effect, and the constants of the platform (ESPlatform.*), the hardware
/// (HWIP.*, ASTHI.*) and the effect states (FDSM.*, stored per state). Test data only: <see cref="Compose"/>
/// writes it into a configuration database (MpConfig) through the device-layer tests' <see cref="ModelFixture"/>,
/// and the device layer reads it through the bridge providers (133).
/// </summary>
internal sealed class SimulationModel
{
    public XElement EffectsInterface { get; set; } = new("EffectsInterface");
    public XElement ProdRegsMap { get; set; }
    public ProdRegsTransformationsPackage ProdRegsTransformations { get; set; }
    public XElement DefaultProductionEffects { get; set; }
    public string[] SimulationEffects { get; set; } = [];
    /// <summary>
    /// Constants by key ("ESPlatform.x", "HWIP.x"); a constant of a selection (e.g. an effect state) is stored under
    /// "key@Gate.Name.Value" (e.g. "FDSM.x@Effects.CompressionMap.Step1").
    /// </summary>
    public Dictionary<string, object> Constants { get; } = new();
    /// <summary>
    /// The instrument's selection frames (e.g. which hardware variant a front-end response is measured for).
    /// </summary>
    public Dictionary<string, object> SelectionFrames { get; } = new();
    public Version Generation { get; set; } = new(3, 0);

    /// <summary>
    /// The HIPC configuration of an instrument of this model (model, platform, release package).
    /// </summary>
    public static Dictionary<string, object> Hipc() => new()
    {
        ["HIPC.InternalInstrumentModel"] = "HIPC.InternalInstrumentModel.Alpha",
        ["HIPC.GenericModel"] = "HIPC.GenericModel.GM7",
        ["HIPC.HardwarePlatform"] = "HIPC.HardwarePlatform.HP1",
        ["ReleasePackageVersion"] = ModelFixture.ReleasePackageVersion,
    };

    /// <summary>
    /// Writes the model into a new configuration database and composes the device layer over it.
    /// </summary>
    public IServiceProvider Compose()
    {
        var fixture = new ModelFixture
        {
            EffectsInterface = EffectsInterface,
            ProdRegsMap = ProdRegsMap,
            ProdRegsTransformations = ProdRegsTransformations,
            DefaultProductionEffects = DefaultProductionEffects,
            Generation = Generation,
            // The platform has no variations: every instrument of the model is on it.
            HardwarePlatformVariations = [],
        };
        fixture.ReleaseDocuments["SimulationEffects"] = new XElement("SimulationEffects", SimulationEffects.Select(e => new XElement("Effect", new XAttribute("Id", "Effects." + e))));
        foreach (var group in Constants.GroupBy(c => c.Key.Split('.')[0]))
        {
            var document = new XElement(group.Key, group.GroupBy(c => c.Key.Split('@')[0]).Select(constant => Constant(constant.Key.Substring(group.Key.Length + 1), constant.ToArray())));
            if (group.Key == "HWIP")
            {
                document.Add(new XElement("SelectionFrames", SelectionFrames.Select(frame => new XElement("SelectionFrame", new XAttribute("Id", frame.Key),
                    new XElement("ValueGroups", new XElement("ValueGroup", new XElement("Value", frame.Value)))))));
            }
            // ASTHI per model, ESPlatform per ES platform target (ES1), the others per hardware platform (HP1).
            fixture.ReleaseDocuments[group.Key switch { "ASTHI" => "ASTHI", "ESPlatform" => "ESPlatformConstants.ES1", _ => group.Key + ".HP1" }] = document;
        }
        fixture.ReleaseDocuments["SelectionGateAssignmentView"] = new XElement("SelectionGateAssignmentView",
            SelectionFrames.Keys.Select(frame => new XElement("SelectionGate", new XAttribute("Link", frame), new XAttribute("AssignedInInputSource", frame.Split('.')[0]))));
        return fixture.Compose();
    }

    /// <summary>
    /// A constant of a constants document: one value group, or one per value of the selection gate it depends on.
    /// </summary>
    private static XElement Constant(string id, KeyValuePair<string, object>[] values)
    {
        var gate = values[0].Key.Contains('@') ? values[0].Key.Split('@')[1] : null;
        var gateName = gate?.Substring(0, gate.LastIndexOf('.'));
        var type = Type(values[0].Value);
        return new XElement("Constant", new XAttribute("Id", id), new XAttribute("Type", type),
            new XElement("ValueGroups", gateName == null ? null : new XAttribute("Dependencies", gateName),
                values.Select(v => new XElement("ValueGroup",
                    gateName == null ? null : new XElement("Dependency", v.Key.Split('@')[1].Split('.').Last()),
                    Value(v.Value)))));
    }

    private static string Type(object value) => value switch
    {
        double[][] => "MatrixDouble",
        double[] => "VectorDouble",
        double => "Double",
        int => "Int",
        string => "String",
        _ => throw new NotSupportedException(value.GetType().Name),
    };

    /// <summary>A value; a matrix is written column by column (its Cols vectors of Rows values each).</summary>
    private static XElement Value(object value) => value switch
    {
        double[][] matrix => new XElement("Value", new XAttribute("Rows", matrix.Length), new XAttribute("Cols", matrix[0].Length),
            "[" + string.Join(",", Enumerable.Range(0, matrix[0].Length).Select(column => Vector(matrix.Select(row => row[column])))) + "]"),
        double[] vector => new XElement("Value", new XAttribute("Cols", vector.Length), Vector(vector)),
        double number => new XElement("Value", number.ToString("R", CultureInfo.InvariantCulture)),
        int number => new XElement("Value", number.ToString(CultureInfo.InvariantCulture)),
        _ => new XElement("Value", value),
    };

    private static string Vector(IEnumerable<double> values) => "[" + string.Join(",", values.Select(v => v.ToString("R", CultureInfo.InvariantCulture))) + "]";
}
