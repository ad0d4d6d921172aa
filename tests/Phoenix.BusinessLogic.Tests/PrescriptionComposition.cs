using System.Xml.Linq;
using Microsoft.Extensions.DependencyInjection;
using Syrora.MpConfig;

namespace Phoenix.BusinessLogic.Tests;

/// <summary>
/// The prescription engine (248) joined with the engines it uses, as the program composes them. The installed
/// product models are given as tables: constants and variants (written into the configuration database MpConfig's
/// services read, see <see cref="ProductModels"/>), the instrument model's property values and the hardware abstraction
/// model's production-register map (the units the tests' instrument has).
/// </summary>
internal static class PrescriptionComposition
{
    internal static readonly double[] Bands = FirstFitJobTests.Bands;

    /// <summary>The constants of the tests' instrument.</summary>
    internal static Dictionary<string, object> Constants() => new()
    {
        ["ASTHI.GainMPOInterfaceCenterFrequencies"] = Bands,
        ["ASTHI.IGMaxInterfaceCenterFrequencies"] = Bands,
        ["CACP.PredictedFeedbackLimit2"] = Enumerable.Repeat(45.0, Bands.Length).ToArray(),
        ["FSPlatform.MinStIGSoft"] = 0.0,
        ["FSPlatform.LFDelta"] = 0.0,
    };

    /// <summary>
    /// The instrument model's property values of the tests' instruments (moulds with 1 mm and 1.8 mm vents, level 85), by
    /// HIPC entity.
    /// </summary>
    internal static Dictionary<string, Dictionary<string, string>> HipcProperties() => new()
    {
        ["HIPC.Vent.1mm"] = new() { ["EquivalentDiameter"] = "1" },
        ["HIPC.Vent.Vent1Point8mm"] = new() { ["EquivalentDiameter"] = "1.8" },
        ["HIPC.FittingLevel.Level85"] = new() { ["Level"] = "85" },
        ["HIPC.Earpiece.Mould"] = new() { ["Type"] = "Mould" },
    };

    internal static DryIoc.IContainer Compose(XElement prodRegsMap, Dictionary<string, string[]> variants) =>
        Compose(prodRegsMap, variants, _ => { });

    internal static DryIoc.IContainer Compose(XElement prodRegsMap, Dictionary<string, string[]> variants, Action<IServiceCollection> more) =>
        Compose(prodRegsMap, variants, null, more);

    internal static DryIoc.IContainer Compose(XElement prodRegsMap, Dictionary<string, string[]> variants, Dictionary<(string, string), XElement> components, Action<IServiceCollection> more) =>
        Compose(prodRegsMap, variants, components, null, more);

    /// <summary>As above, with the test's own description of the instrument model (see <see cref="ProductModels.MiniRite"/>).</summary>
    internal static DryIoc.IContainer Compose(XElement prodRegsMap, Dictionary<string, string[]> variants, Dictionary<(string, string), XElement> components, Action<DeviceLayer.Engines.Tests.ModelFixture> instrumentModel, Action<IServiceCollection> more) =>
        Compose(Constants(), prodRegsMap, variants, components, instrumentModel, more);

    /// <summary>As above, with the test's own constants.</summary>
    internal static DryIoc.IContainer Compose(Dictionary<string, object> constants, XElement prodRegsMap, Dictionary<string, string[]> variants, Dictionary<(string, string), XElement> components, Action<DeviceLayer.Engines.Tests.ModelFixture> instrumentModel, Action<IServiceCollection> more) =>
        ExportComposition.Compose(
            model => ProductModels.Describe(model, constants, variants, components ?? new(), prodRegsMap, HipcProperties(), instrumentModel),
            services =>
            {
                // Added last: a test's own tables replace the ones above.
                more(services);
            });
}
