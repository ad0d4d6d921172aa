using System.Xml.Linq;
using Galmeria.Phoenix;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.ResponseManager;
using Galmeria.Phoenix.BusinessLogic.SessionStorage;
using Microsoft.Extensions.DependencyInjection;

namespace Phoenix.FineTuning.Tests;

public class ResponseTests
{
    /// <summary>
    /// A component configuration document the program ships in its folder's ConfigurationData (103's: the engine's
    /// calculators in the order its fallback begins with, the simulated instrument response first; the manager's curves;
    /// the acoustical model's 2cc coupler; and the documents of the parts that read them).
    /// </summary>
    internal static XElement Shipped(string component, string document = "Configuration") => XElement.Load(Path.Combine(AppContext.BaseDirectory, "ConfigurationData",
        $"PlatformConfiguration.ComponentConfiguration.{component}.{document}.xml"));

    /// <summary>
    /// The response manager (261) of the business logic over the installed instrument model with what its device
    /// simulation (125) reads; the program template's telecoil/shoe input gain is the default one, so curves are simulated
    /// through the microphones.
    /// </summary>
    internal static (ISessionStorage Storage, IResponseManager Manager) Compose(Dictionary<string, object> constants = null)
    {
        var provider = Provider(constants, new Dictionary<string, string[]>());
        return (provider.GetRequiredService<ISessionStorage>(), DryIoc.Resolver.Resolve<IResponseManager>((DryIoc.IResolver)provider, "Implementation"));
    }

    /// <summary>The business logic of <see cref="Compose"/>, with the given variants also in the installed instrument model.</summary>
    internal static IServiceProvider Provider(Dictionary<string, object> constants, Dictionary<string, string[]> variants) =>
        Composition.DeviceBusinessLogic(new RecordingEventBroker(), new Dictionary<(string, string), XElement>
        {
            [("ResponseEngine", "Configuration")] = Shipped("ResponseEngine"),
            [("ResponseManager", "Configuration")] = Shipped("ResponseManager"),
            [("AcousticalTransformation", "AcousticalModel")] = Shipped("AcousticalTransformation", "AcousticalModel"),
        }, new Dictionary<string, string[]>(variants) { ["FVM.UserProgramTemplates"] = ["PTM.Template.General"], ["PTM.TelecoilShoeInputGain"] = ["PTM.TelecoilShoeInputGain.Default"] },
            constants == null ? null : (constants, null, FineTuningAssistantTests.HipcProperties()), InstrumentSimulationModel.Describe).Services;

    /// <summary>A fitted session whose instrument is of the simulation model's generic model and platform.</summary>
    internal static SessionData Simulated(string id)
    {
        var session = FineTuningAssistantTests.Fitted(id);
        var instrument = session.InstrumentSelection.Left.InstrumentKey;
        instrument.Properties = instrument.Properties.Concat(new PropertyBase[]
        {
            new StringProperty { Name = "HIPC.GenericModel", Value = "HIPC.GenericModel.GM7" },
            new StringProperty { Name = "HIPC.HardwarePlatform", Value = "HIPC.HardwarePlatform.HP1" },
            new StringProperty { Name = "HIPC.RemovableSpeaker", Value = "HIPC.RemovableSpeaker.Yes" },
        }).ToArray();
        return session;
    }

    /// <summary>Stores a fitted session of the client with the given audiogram, its instrument at the given adaptation step.</summary>
    internal static void Store(ISessionStorage storage, string id, double[] audiogram, double adaptationStep = 0)
    {
        var session = Simulated(id);
        session.HISystemConfiguration.HIProdRegs.Left.GeneralUnits.Single(unit => unit.Name == "AdaptationManagerGlobal")
            .DoubleValue.Single(value => value.Name == "CurrentStep").Value = adaptationStep;
        Assert.True(storage.TryGetOrCreateSessionForWrite(id, out var create));
        using (create)
        {
            create.Session.SessionId = id;
            create.Session.FittingControlState = session.FittingControlState;
            create.Session.InstrumentSelection = session.InstrumentSelection;
            create.Session.HISystemConfiguration = session.HISystemConfiguration;
            create.Session.ClientData = new ClientData { ClinicalPatient = new ClinicalPatient
            {
                AgeInMonths = 600,
                MeasuredAudiograms = new Sideable<AudiogramSet> { Left = new AudiogramSet
                {
                    ACAudiogram = new Audiogram { Frequencies = new double[] { 250, 500, 1000, 2000, 4000, 8000 }, Values = audiogram },
                } },
            } };
            create.Commit();
        }
    }

    internal static ResponseDefinition Definition(ResponseType response, CurveType curve, StimuliType stimulus, double level = 0) => new()
    {
        Side = StrictSide.Left, Program = ProgramSlot.Active, ResponseType = response, CurveType = curve, StimuliType = stimulus, Stimuli = level,
    };

    internal static double[] Values(ResponseCurve curve) => curve.Curve.Select(point => point.Y).ToArray();

    /// <summary>
    /// The fitting graph's audiogram curve of a fitted session (261 GetResponse -> 259's engine, which takes the first
    /// calculator in its order that handles the curve): the audiogram adapter computes it from the client's audiogram.
    /// </summary>
    [Fact]
    public void TheAudiogramCurveOfAFittedSessionIsTheClientsAudiogram()
    {
        var (storage, manager) = Compose();
        Store(storage, "mild", [20, 25, 35, 50, 65, 70]);
        Store(storage, "severe", [40, 45, 55, 70, 80, 85]);
        var audiogram = Definition(ResponseType.Audiogram, CurveType.AcAudiogram, StimuliType.Audiometry);

        Assert.Equal(new double[] { 20, 25, 35, 50, 65, 70 }, Values(Assert.Single(manager.GetResponse("mild", [audiogram]))));
        Assert.Equal(new double[] { 40, 45, 55, 70, 80, 85 }, Values(Assert.Single(manager.GetResponse("severe", [audiogram]))));
    }

    /// <summary>
    /// The coupler output and the feedback limit of a fitted session: the 65 dB tone through the acoustical model's 2cc
    /// coupler and the instrument's simulation of the session's settings (the adaptation step selects 6 dB more gain).
    /// </summary>
    [Fact]
    public void TheInstrumentResponseAndFeedbackLimitAreSimulatedFromTheSessionsSettings()
    {
        var (storage, manager) = Compose();
        Store(storage, "first", [20, 25, 35, 50, 65, 70]);
        Store(storage, "adapted", [20, 25, 35, 50, 65, 70], adaptationStep: 1);
        ResponseDefinition[] curves =
        [
            Definition(ResponseType.CouplerOutput, CurveType.Plain, StimuliType.PureTone, 65),
            Definition(ResponseType.CouplerOutput, CurveType.InstrumentFeedbackLimit, StimuliType.PureTone, 65),
        ];

        var first = manager.GetResponse("first", curves);
        var adapted = manager.GetResponse("adapted", curves);

        Assert.Equal(2, first.Length);
        Assert.Equal(2, adapted.Length);
        for (var curve = 0; curve < 2; curve++)
        {
            Assert.Equal(6, first[curve].Curve.Length);
            Assert.All(Values(adapted[curve]).Zip(Values(first[curve])), pair => Assert.Equal(6, pair.First - pair.Second, 3));
        }
    }

    /// <summary>
    /// The fitting graph's curves as the graph selector's Standard layout asks them (179's response, limit and input/output
    /// curve providers): insertion gain and coupler output at the layout's input levels with its default signal (the pure
    /// tone) and with the ISTS, the instrument response, the prescription's target, the maximum response and the feedback
    /// margin (the response and the feedback limit at the limit curves' level 0), and the in-situ input/output curve at 1 kHz. The graph keeps what the instrument-independent supported list holds; each comes back
    /// computed, the instrument's curves from the session's settings (the adaptation step selects 6 dB more gain).
    /// </summary>
    [Fact]
    public void TheStandardGraphsCurvesAreSupportedAndComputedFromTheInstrumentsSettings()
    {
        var constants = FineTuningAssistantTests.Constants();
        constants["ASTHI.ISTS"] = new[] { FineTuningAssistantTests.Bands, FineTuningAssistantTests.Bands.Select(_ => 50.0).ToArray() };
        var provider = Provider(constants, new Dictionary<string, string[]> { ["FVM.FittingBands"] = ["FVM.FittingBands.Bands16"] });
        var manager = DryIoc.Resolver.Resolve<IResponseManager>((DryIoc.IResolver)provider, "Implementation");
        Store(provider.GetRequiredService<ISessionStorage>(), "first", [20, 25, 35, 50, 65, 70]);
        Store(provider.GetRequiredService<ISessionStorage>(), "adapted", [20, 25, 35, 50, 65, 70], adaptationStep: 1);
        var curves = (from response in new[] { ResponseType.InsertionGain, ResponseType.CouplerOutput }
                      from stimulus in new[] { StimuliType.PureTone, StimuliType.ISTS }
                      from curve in new[] { (CurveType.Plain, new double[] { 0, 50, 65, 80 }), (CurveType.StimuliResponse, [50, 65, 80]), (CurveType.ResponseMax, [0]),
                          (CurveType.InstrumentFeedbackLimit, [0]) }
                      from level in curve.Item2
                      select Definition(response, curve.Item1, stimulus, level))
            .Append(Definition(ResponseType.InSituInputOutput, CurveType.InputOutput, StimuliType.PureTone, 1000)).ToArray();

        var supported = manager.GetSupportedResponseCurves("first").Responses;
        var first = manager.GetResponse("first", curves);
        var adapted = manager.GetResponse("adapted", curves);

        Assert.All(curves, curve => Assert.Contains(supported, node => node.Values.Contains(curve.ResponseType)
            && node.CurveTypes.Any(types => types.Values.Contains(curve.CurveType)) && node.StimulusTypes.Any(stimuli => stimuli.Values.Contains(curve.StimuliType))));
        Assert.Equal(curves, first.Select(curve => curve.Definition));
        Assert.All(first.Zip(adapted).Where(pair => pair.First.Definition.CurveType != CurveType.StimuliResponse),
            pair => Assert.All(Values(pair.Second).Zip(Values(pair.First)), value => Assert.Equal(6, value.First - value.Second, 3)));
    }

    /// <summary>
    /// The client report's fitted OSPL90 (261's aggregated response values, asked for the sides the report shows; the grid of
    /// the instrument's gain matrix trimmer of program 1, the fitting's first program, which it raises in each program as far
    /// as the legalizer allows, over the acoustics its in-situ conversion reads): on the fitted side, the highest output of its
    /// programs for a 90 dB steady pure tone in the coupler, the top of the coupler output curve for 90 dB (the simulated
    /// instrument's gain follows the adaptation step's compression map).
    /// </summary>
    [Fact]
    public void TheFittedOspl90OfTheClientReportIsComputedPerSide()
    {
        var provider = Provider(FineTuningAssistantTests.Constants().Concat(TrimmerTests.AcousticsConstants()).ToDictionary(c => c.Key, c => c.Value),
            new Dictionary<string, string[]> { ["FVM.FittingBands"] = ["FVM.FittingBands.Bands16"], ["PTM.MicPathInputGain"] = ["PTM.MicPathInputGain.On"] });
        Store(provider.GetRequiredService<ISessionStorage>(), "report", [20, 25, 35, 50, 65, 70]);
        var output = DryIoc.Resolver.Resolve<IResponseManager>((DryIoc.IResolver)provider, "Implementation")
            .GetResponse("report", [Definition(ResponseType.CouplerOutput, CurveType.Plain, StimuliType.PureTone, 90)]);

        var ospl90 = provider.GetRequiredService<IAggregatedResponseValues>().GetFittedOSPL90("report", [StrictSide.Left]);

        Assert.True(ospl90.Left.IsValid);
        Assert.Equal(Values(Assert.Single(output)).Max(), ospl90.Left.Value, 3);
    }
}
