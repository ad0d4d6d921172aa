using System.Xml.Linq;
using Galmeria.Phoenix;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.AudiogramProcessingEngine;
using Galmeria.Phoenix.BusinessLogic.RealEarEngine;
using Galmeria.Phoenix.Configuration.ComponentConfiguration;
using Microsoft.Extensions.DependencyInjection;
using Syrora.MpConfig;

namespace Phoenix.BusinessLogic.Tests;

/// <summary>
/// The prescription engine (248) joined with the engines it uses, as the program composes them. The installed
/// product models are given as tables: constants, variants, the instrument model's property values and the
/// hardware abstraction model's production-register map (the units the tests' instrument has).
/// </summary>
internal static class PrescriptionComposition
{
    internal static readonly double[] Bands = FirstFitJobTests.Bands;

    internal static ServiceProvider Compose(XElement prodRegsMap, Dictionary<string, string[]> variants) =>
        Compose(prodRegsMap, variants, _ => { });

    internal static ServiceProvider Compose(XElement prodRegsMap, Dictionary<string, string[]> variants, Action<IServiceCollection> more, params System.Reflection.Assembly[] moreAssemblies) =>
        ExportComposition.Compose(
            services =>
            {
                services.AddSingleton<IQueryConstantsModel>(new ConstantsModel(new Dictionary<string, object>
                {
                    ["ASTHI.GainMPOInterfaceCenterFrequencies"] = Bands,
                    ["ASTHI.IGMaxInterfaceCenterFrequencies"] = Bands,
                    ["CACP.PredictedFeedbackLimit2"] = Enumerable.Repeat(45.0, Bands.Length).ToArray(),
                    ["FSPlatform.MinStIGSoft"] = 0.0,
                }));
                services.AddSingleton<IQueryVariabilityModel>(new VariabilityModel(variants));
                services.AddSingleton<IEnumerable<ConstantDefinition>>(Array.Empty<ConstantDefinition>());
                services.AddSingleton<IQueryComponentConfiguration>(new ComponentConfiguration(new Dictionary<(string, string), XElement>()));
                services.AddSingleton(OutsideHost<IQueryHardwareAbstractionModel>.Create(new()
                {
                    ["GetProdRegsMap"] = _ => prodRegsMap,
                }));
                services.AddSingleton(OutsideHost<IQueryEndUserSettings>.Create(new()
                {
                    ["IsAnySharedEndUserSettingsSupported"] = _ => false,
                }));
                // The instrument model's property values of the tests' instrument (a mould with a 1 mm vent, level 85).
                services.AddSingleton(OutsideHost<IQueryHipcModel>.Create(new()
                {
                    ["GetHipcPropertyValue"] = arguments => (string)arguments[2] switch
                    {
                        "HIPC.Vent.EquivalentDiameter" => 1.0,
                        "HIPC.FittingLevel.Level" => 85.0,
                        "HIPC.Earpiece.Type" => "HIPC.Earpiece.Type.Mould",
                        _ => throw new KeyNotFoundException((string)arguments[2]),
                    },
                }));
                services.AddSingleton(OutsideHost<Galmeria.Phoenix.Configuration.FeatureToggles.IQueryFeatureTogglesConfiguration>.Create(new()
                {
                    ["IsEnabled"] = _ => false,
                }));
                // Added last: a test's own tables replace the ones above.
                more(services);
            },
            new[] {
            typeof(IAudiogramCategorization).Assembly,
            typeof(IRealEarCalculator).Assembly,
            typeof(Galmeria.Phoenix.BusinessLogic.RationaleEngine.RationaleCalculator).Assembly,
            typeof(Galmeria.Phoenix.BusinessLogic.RationaleEngine.Native.NativeRationaleApi).Assembly,
            typeof(Galmeria.Phoenix.BusinessLogic.Legalizer.LegalizerLimitsFactory).Assembly,
            typeof(Galmeria.Phoenix.BusinessLogic.AcousticalTransformation.AcousticalModelSerializer).Assembly,
            typeof(Galmeria.Phoenix.BusinessLogic.PrescriptionEngine.PrescriptionService).Assembly,
            typeof(PowerCategoryProvider).Assembly }.Concat(moreAssemblies).ToArray());
}
