/*
 * Exercises feedback handling across three kinds of composition. A connected fitting host with a
 * simulated device covers noise and risk measurements and chip locks. A device engine converts a
 * measured feedback path into a gain limit. Transfer-settings providers, fed a fitted session,
 * change the feedback-limit source and actions through the feedback limit manager and the trimmer
 * manager. Most tests commit session data through a write handle, drive a manager or trimmer, then
 * read the stored settings back. StoreBinaural, AntiFeedback and Limit are shared by the final
 * binaural and modifier tests.
 */
using System.Xml.Linq;
using Galmeria.Phoenix;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.FeedbackIndicatorManager;
using Galmeria.Phoenix.BusinessLogic.FeedbackMeasurementManager;
using Galmeria.Phoenix.BusinessLogic.SessionStorage;
using Microsoft.Extensions.DependencyInjection;
using Syrora.AudiologyService;

namespace Phoenix.FineTuning.Tests;

public class FeedbackTests
{
    /// <summary>
    /// Each test uses this id but builds its own host or provider.
    /// </summary>
    private const string SessionId = "fitting-feedback";

    [Fact]
    public async Task TheBackgroundNoiseIsMeasuredOnTheInstrumentBeforeAFeedbackMeasurement()
    {
        // The host is given the shipped FeedbackMeasurementManager configuration.
        var host = await Composition.ConnectedFittingSessionAsync(SessionId, new Dictionary<(string, string), XElement>() { [("FeedbackMeasurementManager", "FeedbackMeasurementManager")] = ResponseTests.Shipped("FeedbackMeasurementManager", "FeedbackMeasurementManager") });
        var manager = host.Get<IFeedbackMeasurementManager>();
        // The compressor's input level per band, as the instrument measures it.
        host.Device.WriteRam([1, 2], 48, [30, 42, 36, 28]);

        // The noise meter polls: a call starts a measurement on the instrument and reports the latest reading.
        var first = manager.GetNoiseLevel(SessionId);
        // Polls until a reading above zero arrives.
        await DeviceLayer.Managers.Tests.Host.WaitUntilAsync(() => manager.GetNoiseLevel(SessionId).Value > 0);

        // The loudest band.
        Assert.True(first.IsSuccess);
        // The largest of 30, 42, 36 and 28 is 42.
        Assert.Equal(42.0, manager.GetNoiseLevel(SessionId).Value);
    }

    /// <summary>
    /// A feedback measurement asked for on a side whose chip lock another tool holds does not start, and leaves the session
    /// free for the next change.
    /// </summary>
    [Fact]
    public async Task AFeedbackMeasurementRefusedForALockedSideLeavesTheSessionWritable()
    {
        var host = await Composition.ConnectedFittingSessionAsync(SessionId, new Dictionary<(string, string), XElement>() { [("FeedbackMeasurementManager", "FeedbackMeasurementManager")] = ResponseTests.Shipped("FeedbackMeasurementManager", "FeedbackMeasurementManager") });
        // The lock on the left side is taken under another owner name before Start is called.
        host.Get<Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade.IChipLockService>().AcquireLock(SessionId, "OtherTool", StrictSide.Left);

        host.Get<IFeedbackMeasurementManager>().Start(SessionId, [StrictSide.Left]);

        // Start left no write handle open if a write handle can be taken at once; it is disposed
        // straight away because only its availability matters.
        Assert.True(host.Get<ISessionStorage>().TryGetSessionForWrite(SessionId, out var write));
        write.Dispose();
    }

    /// <summary>
    /// A feedback path the instrument measured is converted to the critical gain limit (227's engine, as 220 converts each
    /// result) on the bands its hardware abstraction facade configuration names: per band, the gain less the peak loop gain
    /// (the soft gain simulated in the configured program plus the path); a path 10 dB weaker allows 10 dB more gain.
    /// </summary>
    [Fact]
    public void AMeasuredFeedbackPathIsConvertedToTheCriticalGainLimitOnTheInstrumentsBands()
    {
        // Builds 24 log-spaced frequencies from 250 Hz to 250·2^5 = 8000 Hz. For example i = 0
        // gives 250 and i = 23 gives 8000.
        var bands = Enumerable.Range(0, 24).Select(i => 250 * Math.Pow(2, 5 * i / 23.0)).ToArray();
        // Each crossover is the geometric mean of two neighbouring bands, 23 in all. Appending
        // 10000 brings the count to 24, one per band.
        var crossovers = bands.Zip(bands.Skip(1), (low, high) => Math.Sqrt(low * high)).Append(10000).ToArray();
        // The engine gets the shipped facade configuration, one user template and the frequency
        // constants. The gain and MPO frequencies come from FineTuningAssistantTests.Bands, the IG
        // max centre and crossover frequencies are the ones built above, and there are eight
        // interpolation constants of 0.5. WithGainMap reshapes the model before it is used.
        var engine = Composition.DeviceBusinessLogic(new RecordingEventBroker(), new Dictionary<(string, string), XElement>
        {
            [("HardwareAbstractionFacade", "HardwareAbstractionFacade")] = ResponseTests.Shipped("HardwareAbstractionFacade", "HardwareAbstractionFacade"),
        }, new Dictionary<string, string[]> { ["FVM.UserProgramTemplates"] = ["PTM.Template.General"] }, (new Dictionary<string, object>
        {
            ["ASTHI.GainMPOInterfaceCenterFrequencies"] = FineTuningAssistantTests.Bands,
            ["ASTHI.IGMaxInterfaceCenterFrequencies"] = bands,
            ["ASTHI.IGMaxInterfaceCrossoverFrequencies"] = crossovers,
            ["ASTHI.InterpolationConstants16vs24Bands"] = Enumerable.Repeat(0.5, 8).ToArray(),
        }, null, null), WithGainMap).Services.GetRequiredService<Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade.IFeedbackPathAnalyzerEngine>();
        var session = ResponseTests.Simulated(SessionId);
        // The client is given an age of 600 months.
        session.ClientData = new ClientData { ClinicalPatient = new ClinicalPatient { AgeInMonths = 600 } };
        // The program's gain as the map the facade takes the linear gain from (its knee points and MPO are left out); the
        // vent compensation is the instrument's.
        var settings = session.HISystemConfiguration.HIProdRegs.Left;
        settings.ProgramUnits.Single().ProgramUnits.Single(unit => unit.Name == "Gain").VectorDouble = [];
        // The same VentCompensation unit object is now referenced from both the program units and
        // the general units.
        settings.GeneralUnits = [.. settings.GeneralUnits, settings.ProgramUnits.Single().ProgramUnits.Single(unit => unit.Name == "VentCompensation")];
        // The local function feeds the engine a Good-quality front path estimate. Its first row
        // holds the band frequencies and its second a flat path of the given level. It returns
        // only the critical gain limit shaper.
        Spectrum Limit(double path) => engine.ConvertMeasurementResult(session.ToExportDeviceDataParameters(StrictSide.Left), StrictSide.Left,
            new Galmeria.Phoenix.BusinessLogic.FeedbackPathAnalyzer.MeasurementResult
            {
                MeasurementQuality = Galmeria.Phoenix.BusinessLogic.FeedbackPathAnalyzer.MeasurementQuality.Good,
                FeedbackPathEstimateFront = [bands, bands.Select(_ => path).ToArray()],
            }).CriticalGainLimitShaper;

        // The same conversion is run with paths of -20 and -30 dB.
        var strong = Limit(-20);
        var weak = Limit(-30);

        // The limit comes back on the configured IG max centre frequencies.
        Assert.Equal(bands, strong.Frequencies);
        // For every band, weak minus strong must equal 10 to six decimal places.
        Assert.All(weak.Values.Zip(strong.Values), pair => Assert.Equal(10, pair.First - pair.Second, 6));
    }

    /// <summary>The simulated instrument's model, its program template also holding the program's gain map; the instrument's vent compensation.</summary>
    private static void WithGainMap(DeviceLayer.Engines.Tests.ModelFixture model)
    {
        // The default model description is built first, then a copy of its register map is edited
        // and stored back.
        InstrumentSimulationModel.Describe(model);
        var map = new XElement(model.ProdRegsMap);
        // Each Element lookup in this method must find its element; otherwise the chain throws on
        // the Add call.
        map.Element("RestrictedVariableTypes")!.Add(new XElement("VariableType", new XAttribute("Type", "MatrixDouble")));
        // Each property becomes a 4 by 16 MatrixDouble in the range -50 to 120, in a unit with the
        // given scope.
        XElement Matrices(string unit, string scope, params string[] names) => new XElement("Unit", new XAttribute("Name", unit), new XAttribute("ProdRegsScope", scope),
            new XElement("Properties", names.Select(name => new XElement("Property", new XAttribute("Name", name), new XAttribute("Type", "MatrixDouble"),
                new XAttribute("Dimensions", "[4,16]"), new XAttribute("MinValue", "-50"), new XAttribute("MaxValue", "120")))));
        map.Element("Units")!.Add(Matrices("Gain", "Program", "Map"), Matrices("VentCompensation", "General", "Full", "AppliedLinear", "AppliedNonLinear"));
        // The link puts the Gain unit into the first program template group, so programs built
        // from it carry the map.
        map.Element("ProgramTemplateGroups")!.Element("ProgramTemplateGroup")!.Element("Units")!.Add(new XElement("Unit", new XAttribute("Link", "Gain")));
        model.ProdRegsMap = map;
    }

    /// <summary>
    /// An instrument fitted with anti-feedback on and its gain limit off (the prescribed "GainLimitOff" mode), with a push button.
    /// </summary>
    private static void FeedbackShieldOnGainLimitOff(SessionData session)
    {
        // P1 is the active program, and only the left instrument is set up.
        session.FittingControlState = new FittingControlState { ActiveProgram = ProgramId.P1 };
        session.InstrumentSelection.Left = new InstrumentSelectionData
        {
            InstrumentKey = new HipcConfiguration { Properties = new PropertyBase[] { new StringProperty("HIPC.PushButton", "HIPC.PushButton.Single"), new StringProperty("HIPC.InternalInstrumentModel", global::Phoenix.BusinessLogic.Tests.ProductModels.InternalInstrumentModel), new VersionProperty { Name = "ReleasePackageVersion", Value = global::Phoenix.BusinessLogic.Tests.ProductModels.ReleasePackageVersion } } },
            Programs = new ProgramConfiguration { ProgramSetups = new[] { new ProgramSetup { ProgramId = ProgramId.P1, ProgramTemplate = "PTM.Template.General" } } },
        };
        // Program 1 holds two units: AntiFeedback, with its On, Mode and Configuration strings,
        // and an InputSource with only the microphone on.
        session.HISystemConfiguration = new SystemProdRegs
        {
            BinauralUnits = Array.Empty<ProdRegsUnit>(),
            HIProdRegs = new Sideable<HIProdRegs> { Left = new HIProdRegs
            {
                GeneralUnits = Array.Empty<ProdRegsUnit>(),
                ProgramUnits = new[] { new ProgramProdRegs
                {
                    ProgramId = ProgramId.P1,
                    ProgramUnits = new[]
                    {
                        new ProdRegsUnit { Name = "AntiFeedback", StringValue = new[] { new StringProdRegs { Name = "On", Value = "true" }, new StringProdRegs { Name = "Mode", Value = "GainLimitOff" }, new StringProdRegs { Name = "Configuration", Value = "C0" } } },
                        new ProdRegsUnit { Name = "InputSource", StringValue = new[] { new StringProdRegs { Name = "MicrophoneInput", Value = "On" } } },
                    },
                } },
            } },
        }.GenerateLocators();
    }

    [Fact]
    public async Task TheFeedbackRiskTheInstrumentIndicatesIsShown()
    {
        var broker = new RecordingEventBroker();
        // The host is given the shipped indicator configuration and the template variants. It also
        // takes the recording broker and FeedbackShieldOnGainLimitOff as the callback that shapes
        // the session.
        var host = await Composition.ConnectedFittingSessionAsync(SessionId,
            new Dictionary<(string, string), XElement>() { [("FeedbackIndicatorManager", "FeedbackIndicatorManagerConfiguration")] = ResponseTests.Shipped("FeedbackIndicatorManager", "FeedbackIndicatorManagerConfiguration") },
            new Dictionary<string, string[]> { ["FVM.UserProgramTemplates"] = new[] { "PTM.Template.General" }, ["PTM.MicPathInputGain"] = new[] { "PTM.MicPathInputGain.On" } }, broker, FeedbackShieldOnGainLimitOff);
        var manager = host.Get<IFeedbackIndicatorManager>();
        // The anti-feedback risk indication the instrument measures (the stand-in instrument names its values Low/Medium/High).
        host.Device.WriteRam([1, 2], 52, [2]);

        // The measurement is started unpaused, so indications begin flowing right away.
        manager.StartRiskMeasurement(SessionId, startAsPaused: false);
        // The list is only read while holding its own lock, both here and in the assertion.
        await DeviceLayer.Managers.Tests.Host.WaitUntilAsync(() => { lock (broker.FeedbackIndications) { return broker.FeedbackIndications.Count > 0; } });
        // Both sides are stopped, although only the left instrument is set up.
        manager.StopRiskMeasurement(SessionId, StrictSide.Left);
        manager.StopRiskMeasurement(SessionId, StrictSide.Right);

        lock (broker.FeedbackIndications)
        {
            // The first indication is expected for the left side with the value "High".
            Assert.Equal((StrictSide.Left, "High"), broker.FeedbackIndications[0]);
        }
    }

    /// <summary>
    /// An instrument whose feedback limit was measured (above the predicted one) is set back to the predicted limit:
    /// 218 SetSource -> LimitActionHi trimmer on each program (279 FeedbackLimitActionHITransformation) -> the instrument's
    /// gain limit for 0 dB loop gain is the predicted one again, the source Predicted.
    /// </summary>
    [Fact]
    public void TheFeedbackLimitIsSetBackFromTheMeasuredToThePredictedLimit()
    {
        var provider = Composition.TransferSettingsBusinessLogic(new RecordingEventBroker(), new Dictionary<(string, string), XElement>(),
            FineTuningAssistantTests.Variants(), (FineTuningAssistantTests.Constants(), null, FineTuningAssistantTests.HipcProperties()));
        var storage = provider.GetRequiredService<ISessionStorage>();
        var session = FineTuningAssistantTests.Fitted(SessionId);
        // A flat measured limit of 55 in every band.
        var measured = Enumerable.Repeat(55.0, FineTuningAssistantTests.Bands.Length).ToArray();
        // The first string and first vector register of the unit are set by position. The checks
        // below find them by name as LimitHasBeenMeasured and GainLimitFor0dBLoopgain.
        var feedbackLimit = session.HISystemConfiguration.HIProdRegs.Left.GeneralUnits.Single(u => u.Name == "FeedbackLimit");
        feedbackLimit.StringValue[0].Value = "True";
        feedbackLimit.VectorDouble[0].Value = measured;
        // The HI data holds the original measured limit of 55 and the predicted limit of 45.
        session.TemporaryData.HiData = new Sideable<GenericHiData> { Left = new GenericHiData { GeneralValues = new[] { new GenericDataValue { Name = "FeedbackLimitHIData", Data = new FeedbackLimitHIData
        {
            MeasuredLimitOriginal = new Spectrum { Frequencies = FineTuningAssistantTests.Bands, Values = measured },
            PredictedLimit = new Spectrum { Frequencies = FineTuningAssistantTests.Bands, Values = Enumerable.Repeat(45.0, FineTuningAssistantTests.Bands.Length).ToArray() },
        } } } } };
        Assert.True(storage.TryGetOrCreateSessionForWrite(SessionId, out var create));
        using (create)
        {
            create.Session.SessionId = SessionId;
            create.Session.TemporaryData = session.TemporaryData;
            create.Session.FittingControlState = session.FittingControlState;
            create.Session.InstrumentSelection = session.InstrumentSelection;
            create.Session.HISystemConfiguration = session.HISystemConfiguration;
            create.Commit();
        }

        // The manager is resolved by the key "Implementation" through DryIoc, which requires the
        // provider to be a DryIoc resolver.
        var manager = DryIoc.Resolver.Resolve<Galmeria.Phoenix.BusinessLogic.FeedbackLimitManager.IFeedbackLimitManager>((DryIoc.IResolver)provider, "Implementation");
        // The change to Predicted must be allowed before it is made.
        Assert.True(manager.CanSetSource(SessionId, Galmeria.Phoenix.BusinessLogic.FeedbackLimitManager.FeedbackLimitSource.Predicted, StrictSide.Left));

        manager.SetSource(SessionId, Galmeria.Phoenix.BusinessLogic.FeedbackLimitManager.FeedbackLimitSource.Predicted, StrictSide.Left);

        var limit = storage.GetSessionForRead(SessionId).HISystemConfiguration.HIProdRegs.Left.GeneralUnits.Single(u => u.Name == "FeedbackLimit");
        Assert.Equal("False", limit.StringValue.Single(v => v.Name == "LimitHasBeenMeasured").Value);
        // The first band now holds the predicted 45 instead of the measured 55.
        Assert.Equal(45.0, limit.VectorDouble.Single(v => v.Name == "GainLimitFor0dBLoopgain").Value[0]);
        Assert.Equal(Galmeria.Phoenix.BusinessLogic.FeedbackLimitManager.FeedbackLimitSource.Predicted, manager.GetSource(SessionId, StrictSide.Left, ProgramSlot.P1));
    }
    /// <summary>
    /// The feedback limit's source is changed on a program through its own trimmer (282 ModifyTrimmer -> 279
    /// FeedbackLimitSourceTransformation): the instrument's source is Predicted again and the program's anti-feedback limit is
    /// recalculated from it through the gain legalizer.
    /// </summary>
    [Fact]
    public void TheFeedbackLimitSourceIsChangedOnAProgramThroughItsTrimmer()
    {
        var provider = Composition.TransferSettingsBusinessLogic(new RecordingEventBroker(), new Dictionary<(string, string), XElement>(),
            FineTuningAssistantTests.Variants(), (FineTuningAssistantTests.Constants(), null, FineTuningAssistantTests.HipcProperties()));
        var storage = provider.GetRequiredService<ISessionStorage>();
        var session = FineTuningAssistantTests.Fitted(SessionId);
        // The instrument is flagged as measured, and the program's first anti-feedback vector is
        // zeroed with a new array of the band count.
        var general = session.HISystemConfiguration.HIProdRegs.Left.GeneralUnits.Single(u => u.Name == "FeedbackLimit");
        general.StringValue[0].Value = "True";
        var program = session.HISystemConfiguration.HIProdRegs.Left.ProgramUnits.Single().ProgramUnits.Single(u => u.Name == "AntiFeedback");
        program.VectorDouble[0].Value = new double[FineTuningAssistantTests.Bands.Length];
        Assert.True(storage.TryGetOrCreateSessionForWrite(SessionId, out var create));
        using (create)
        {
            create.Session.SessionId = SessionId;
            create.Session.TemporaryData = session.TemporaryData;
            create.Session.FittingControlState = session.FittingControlState;
            create.Session.InstrumentSelection = session.InstrumentSelection;
            create.Session.HISystemConfiguration = session.HISystemConfiguration;
            create.Commit();
        }

        provider.GetRequiredService<Galmeria.Phoenix.BusinessLogic.TrimmerManager.ITrimmerManager>().ModifyTrimmer(SessionId, new[] { new Galmeria.Phoenix.BusinessLogic.TrimmerManager.Trimmer
        {
            // The trimmer path is built from a locator's string form.
            Path = new Galmeria.Phoenix.BusinessLogic.TrimmerEngine.TrimmerLocator(SystemPart.HearingInstrument, StrictSide.Left, ProgramSlot.P1, "AntiFeedback", "LimitSource").ToString(),
            Value = "Predicted",
        } });

        var settings = storage.GetSessionForRead(SessionId).HISystemConfiguration.HIProdRegs.Left;
        Assert.Equal("False", settings.GeneralUnits.Single(u => u.Name == "FeedbackLimit").StringValue.Single(v => v.Name == "LimitHasBeenMeasured").Value);
        // Anti-feedback off, no real-ear correction: the program's limit is the gain limit for 0 dB loop gain in every band.
        Assert.All(settings.ProgramUnits.Single().ProgramUnits.Single(u => u.Name == "AntiFeedback").VectorDouble.Single(v => v.Name == "FeedbackLimit").Value, limit => Assert.Equal(45.0, limit));
    }

    /// <summary>
    /// A program's gain is reduced to the modified measured limit through its feedback-limit action (282 ModifyTrimmer -> 279
    /// FeedbackLimitGenericTransformation ReduceGainToModified): the gain is legalized against the modified limit, and the
    /// program's anti-feedback limit and the instrument's gain limit for 0 dB loop gain are the earlier ones again afterwards.
    /// </summary>
    [Fact]
    public void TheGainIsReducedToTheModifiedLimitAndTheEarlierLimitsStay()
    {
        var provider = Composition.TransferSettingsBusinessLogic(new RecordingEventBroker(), new Dictionary<(string, string), XElement>(),
            FineTuningAssistantTests.Variants(), (FineTuningAssistantTests.Constants(), null, FineTuningAssistantTests.HipcProperties()));
        var storage = provider.GetRequiredService<ISessionStorage>();
        var session = FineTuningAssistantTests.Fitted(SessionId);
        // Only a modified measured limit of 15 is given, with no original or predicted limit.
        session.TemporaryData.HiData = new Sideable<GenericHiData> { Left = new GenericHiData { GeneralValues = new[] { new GenericDataValue { Name = "FeedbackLimitHIData", Data = new FeedbackLimitHIData
        {
            MeasuredLimitModified = new Spectrum { Frequencies = FineTuningAssistantTests.Bands, Values = Enumerable.Repeat(15.0, FineTuningAssistantTests.Bands.Length).ToArray() },
        } } } } };
        Assert.True(storage.TryGetOrCreateSessionForWrite(SessionId, out var create));
        using (create)
        {
            create.Session.SessionId = SessionId;
            create.Session.TemporaryData = session.TemporaryData;
            create.Session.FittingControlState = session.FittingControlState;
            create.Session.InstrumentSelection = session.InstrumentSelection;
            create.Session.HISystemConfiguration = session.HISystemConfiguration;
            create.Commit();
        }

        provider.GetRequiredService<Galmeria.Phoenix.BusinessLogic.TrimmerManager.ITrimmerManager>().ModifyTrimmer(SessionId, new[] { new Galmeria.Phoenix.BusinessLogic.TrimmerManager.Trimmer
        {
            Path = new Galmeria.Phoenix.BusinessLogic.TrimmerEngine.TrimmerLocator(SystemPart.HearingInstrument, StrictSide.Left, ProgramSlot.P1, "AntiFeedback", "LimitActionProgram").ToString(),
            Value = "ReduceGainToModified",
        } });

        var settings = storage.GetSessionForRead(SessionId).HISystemConfiguration.HIProdRegs.Left;
        var program = settings.ProgramUnits.Single().ProgramUnits;
        // The first map cell must end below 20 once the gain is legalized against the limit of 15.
        Assert.True(program.Single(u => u.Name == "Gain").MatrixDouble.Single(m => m.Name == "Map").Value[0][0] < 20);
        // Both 45 values come from the fitted session and were not set in this test.
        Assert.All(program.Single(u => u.Name == "AntiFeedback").VectorDouble.Single(v => v.Name == "FeedbackLimit").Value, limit => Assert.Equal(45.0, limit));
        Assert.Equal(45.0, settings.GeneralUnits.Single(u => u.Name == "FeedbackLimit").VectorDouble.Single(v => v.Name == "GainLimitFor0dBLoopgain").Value[0]);
    }

    /// <summary>Both instruments fitted as FineTuningAssistantTests.Fitted's left one, each side given its own feedback-limit data and settings.</summary>
    private static (IServiceProvider Provider, ISessionStorage Storage) StoreBinaural(Func<StrictSide, GenericHiData> hiData, Action<HIProdRegs> settings)
    {
        // The right side is the left side of a second fitted session, so both instruments start
        // alike. GenerateLocators is called here only for its effect, with its result ignored,
        // after both sides are set and before the callback edits them.
        var provider = Composition.TransferSettingsBusinessLogic(new RecordingEventBroker(), new Dictionary<(string, string), XElement>(),
            FineTuningAssistantTests.Variants(), (FineTuningAssistantTests.Constants(), null, FineTuningAssistantTests.HipcProperties()));
        var storage = provider.GetRequiredService<ISessionStorage>();
        var session = FineTuningAssistantTests.Fitted(SessionId);
        var right = FineTuningAssistantTests.Fitted(SessionId);
        session.InstrumentSelection.Right = right.InstrumentSelection.Left;
        session.HISystemConfiguration.HIProdRegs.Right = right.HISystemConfiguration.HIProdRegs.Left;
        session.HISystemConfiguration.GenerateLocators();
        // The callback runs once per side, and hiData is called once per side.
        settings(session.HISystemConfiguration.HIProdRegs.Left);
        settings(session.HISystemConfiguration.HIProdRegs.Right);
        session.TemporaryData.HiData = new Sideable<GenericHiData> { Left = hiData(StrictSide.Left), Right = hiData(StrictSide.Right) };
        Assert.True(storage.TryGetOrCreateSessionForWrite(SessionId, out var create));
        using (create)
        {
            create.Session.SessionId = SessionId;
            create.Session.TemporaryData = session.TemporaryData;
            create.Session.FittingControlState = session.FittingControlState;
            create.Session.InstrumentSelection = session.InstrumentSelection;
            create.Session.HISystemConfiguration = session.HISystemConfiguration;
            create.Commit();
        }

        return (provider, storage);
    }

    /// <summary>
    /// Every trimmer built here targets program slot P1 of the AntiFeedback unit.
    /// </summary>
    private static Galmeria.Phoenix.BusinessLogic.TrimmerManager.Trimmer AntiFeedback(StrictSide side, string name, string value) => new()
    {
        Path = new Galmeria.Phoenix.BusinessLogic.TrimmerEngine.TrimmerLocator(SystemPart.HearingInstrument, side, ProgramSlot.P1, "AntiFeedback", name).ToString(),
        Value = value,
    };

    /// <summary>
    /// A flat spectrum over FineTuningAssistantTests.Bands.
    /// </summary>
    private static Spectrum Limit(double value) => new Spectrum { Frequencies = FineTuningAssistantTests.Bands, Values = Enumerable.Repeat(value, FineTuningAssistantTests.Bands.Length).ToArray() };

    /// <summary>
    /// The measured limit is set on both instruments where only the right one has a feedback measurement (282 ModifyTrimmer
    /// -> 279 FeedbackLimitActionHITransformation SetMeasurement): the right source is Measured, the left one stays Predicted.
    /// </summary>
    [Fact]
    public void SettingTheMeasuredLimitLeavesTheSourcePredictedOnTheInstrumentWithoutAMeasurement()
    {
        // Both sides get a predicted limit of 45, and only the right side also gets measurement
        // data with a limit of 55. The settings callback changes nothing.
        var (provider, storage) = StoreBinaural(side => new GenericHiData { GeneralValues = new[] { new GenericDataValue { Name = "FeedbackLimitHIData", Data = new FeedbackLimitHIData { PredictedLimit = Limit(45) } } }
            .Concat(side == StrictSide.Right ? new[] { new GenericDataValue { Name = "FeedbackMeasurementHiData", Data = new FeedbackMeasurementHIData { MeasuredLimit = Limit(55) } } } : []).ToArray() }, _ => { });

        // Both sides are changed in one call.
        provider.GetRequiredService<Galmeria.Phoenix.BusinessLogic.TrimmerManager.ITrimmerManager>().ModifyTrimmer(SessionId,
            new[] { AntiFeedback(StrictSide.Left, "LimitActionHi", "SetMeasurement"), AntiFeedback(StrictSide.Right, "LimitActionHi", "SetMeasurement") });

        var settings = storage.GetSessionForRead(SessionId).HISystemConfiguration.HIProdRegs;
        // Reads the flag that stands for the source: "True" for Measured, "False" for Predicted.
        string Source(HIProdRegs hi) => hi.GeneralUnits.Single(u => u.Name == "FeedbackLimit").StringValue.Single(v => v.Name == "LimitHasBeenMeasured").Value;
        Assert.Equal("True", Source(settings.Right));
        Assert.Equal("False", Source(settings.Left));
    }

    /// <summary>
    /// A program's gain is reduced to the measured limit for modification (282 ModifyTrimmer -> 279
    /// FeedbackLimitGenericTransformation StartModify) and the modifier is set, in the same call, to the state the modification
    /// starts in (279 ModifierStrategyReduceGainCanTrimToOriginalGainImpl): the reduced gain stays.
    /// </summary>
    [Fact]
    public void SettingTheModifierToItsCurrentStateKeepsTheReducedGain()
    {
        var measured = Limit(15);
        // Both sides get the same original measured limit of 15 and the
        // ReduceGainCanTrimToOriginalGain strategy for program 1.
        var (provider, storage) = StoreBinaural(_ => new GenericHiData
        {
            GeneralValues = new[] { new GenericDataValue { Name = "FeedbackLimitHIData", Data = new FeedbackLimitHIData { MeasuredLimitOriginal = measured } } },
            ProgramData = new[] { new GenericProgramData { ProgramId = ProgramId.P1, ProgramValues = new[] { new GenericDataValue { Name = "FeedbackLimitProgramData",
                Data = new FeedbackLimitProgramData { ModifierStrategy = FeedbackLimitProgramData.ModifierStrategies.ReduceGainCanTrimToOriginalGain } } } } },
        }, hi =>
        {
            // Each side is flagged as measured, and its general limit and program anti-feedback
            // limit are set to 15. ToArray gives each register its own array.
            var feedbackLimit = hi.GeneralUnits.Single(u => u.Name == "FeedbackLimit");
            feedbackLimit.StringValue[0].Value = "True";
            feedbackLimit.VectorDouble[0].Value = measured.Values.ToArray();
            hi.ProgramUnits.Single().ProgramUnits.Single(u => u.Name == "AntiFeedback").VectorDouble[0].Value = measured.Values.ToArray();
        });
        // StartModify comes before the modifier setting in the array, and both go in one call.
        provider.GetRequiredService<Galmeria.Phoenix.BusinessLogic.TrimmerManager.ITrimmerManager>().ModifyTrimmer(SessionId,
            new[] { AntiFeedback(StrictSide.Left, "LimitActionProgram", "StartModify"), AntiFeedback(StrictSide.Left, "LimitModifier", "0") });

        var gain = storage.GetSessionForRead(SessionId).HISystemConfiguration.HIProdRegs.Left.ProgramUnits.Single().ProgramUnits.Single(u => u.Name == "Gain");
        // The first map cell must stay below 20 after the modifier is set.
        Assert.True(gain.MatrixDouble.Single(m => m.Name == "Map").Value[0][0] < 20);
    }

    /// <summary>
    /// A program whose gain map holds no numbers (every cell NaN) is reduced for modification (282 ModifyTrimmer -> 279
    /// FeedbackLimitGenericTransformation StartModify -> ModifierStrategyReduceGainCanTrimToOriginalGainImpl): with no gain
    /// deltas the modifier starts with the single state 0.
    /// </summary>
    [Fact]
    public void AGainMapWithoutNumbersStartsTheModifierWithTheSingleState0()
    {
        var measured = Limit(15);
        var (provider, _) = StoreBinaural(_ => new GenericHiData
        {
            GeneralValues = new[] { new GenericDataValue { Name = "FeedbackLimitHIData", Data = new FeedbackLimitHIData { MeasuredLimitOriginal = measured } } },
            ProgramData = new[] { new GenericProgramData { ProgramId = ProgramId.P1, ProgramValues = new[] { new GenericDataValue { Name = "FeedbackLimitProgramData",
                Data = new FeedbackLimitProgramData { ModifierStrategy = FeedbackLimitProgramData.ModifierStrategies.ReduceGainCanTrimToOriginalGain } } } } },
        }, hi =>
        {
            var map = hi.ProgramUnits.Single().ProgramUnits.Single(u => u.Name == "Gain").MatrixDouble.Single(m => m.Name == "Map");
            // Every cell becomes NaN while the map keeps its row and column counts.
            map.Value = map.Value.Select(row => row.Select(_ => double.NaN).ToArray()).ToArray();
        });
        var trimmers = provider.GetRequiredService<Galmeria.Phoenix.BusinessLogic.TrimmerManager.ITrimmerManager>();

        trimmers.ModifyTrimmer(SessionId, new[] { AntiFeedback(StrictSide.Left, "LimitActionProgram", "StartModify") });

        // AntiFeedback is used here only for its path; the value "0" it carries is ignored by
        // GetTrimmers.
        var modifier = Assert.Single(trimmers.GetTrimmers(SessionId, new[] { AntiFeedback(StrictSide.Left, "LimitModifier", "0").Path }));
        // The modifier stays writable even though it has one value only.
        Assert.False(modifier.IsReadOnly);
        Assert.Equal(new[] { "0" }, modifier.PossibleValues);
    }
}
