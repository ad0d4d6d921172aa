/*
 * Checks that fine-tuning trimmers read and write the hearing-instrument settings stored in a
 * session, through an ITrimmerManager resolved from a composed service provider. Each test first
 * writes a session through ISessionStorage's write transaction and commits it. It then queries
 * trimmers by a TrimmerLocator path string, changes a plain or matrix trimmer, and reads the
 * result back from the stored program units. Where undo is tested,
 * IUndoRedoManager.CreateUndoAction is called before the change so that a single Undo returns to
 * the earlier value. The fitted tests reuse FineTuningAssistantTests' constants, variants, HIPC
 * properties and fitted session, merged with the acoustics dictionary defined here.
 */
using Galmeria.Phoenix;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.PrescriptionEngine;
using Syrora.AudiologyService;
using Galmeria.Phoenix.BusinessLogic.SessionStorage;
using Galmeria.Phoenix.BusinessLogic.TrimmerManager;
using Galmeria.Phoenix.BusinessLogic.UndoRedoManager;
using Microsoft.Extensions.DependencyInjection;
using Syrora.MpConfig;

namespace Phoenix.FineTuning.Tests;

public class TrimmerTests
{
    /// <summary>
    /// Every test uses this id, and GainUnit reads only this session, so callers of ComposeFitted
    /// pass a session built with the same id.
    /// </summary>
    private const string SessionId = "fitting-trim";

    /// <summary>
    /// Left-only settings: one PowerBass general unit whose BassBoostStrength carries the given
    /// value, and a program 1 with no units. The result goes through GenerateLocators before the
    /// test stores it.
    /// </summary>
    private static SystemProdRegs Settings(string powerBass) => new SystemProdRegs
    {
        BinauralUnits = Array.Empty<ProdRegsUnit>(),
        HIProdRegs = new Sideable<HIProdRegs>
        {
            Left = new HIProdRegs
            {
                GeneralUnits = new[] { new ProdRegsUnit { Name = "PowerBass", StringValue = new[] { new StringProdRegs { Name = "BassBoostStrength", Value = powerBass } } } },
                ProgramUnits = new[] { new ProgramProdRegs { ProgramId = ProgramId.P1, ProgramUnits = Array.Empty<ProdRegsUnit>() } },
            },
        },
    }.GenerateLocators();

    [Fact]
    public void ATrimmerIsFineTunedThroughTheTrimmerEngineAndTheChangeIsUndone()
    {
        var broker = new RecordingEventBroker();
        var provider = Composition.FittingBusinessLogic(broker);
        var storage = provider.GetRequiredService<ISessionStorage>();
        var trimmers = provider.GetRequiredService<ITrimmerManager>();
        var undoRedo = provider.GetRequiredService<IUndoRedoManager>();
        // The session has to exist and be committed before the trimmer manager can resolve a path
        // against it. The using block disposes the write transaction after Commit.
        Assert.True(storage.TryGetOrCreateSessionForWrite(SessionId, out var create));
        using (create)
        {
            create.Session.SessionId = SessionId;
            // Program 1 is given a general template and a rationale, on the left side only, to
            // match the left-only settings.
            create.Session.InstrumentSelection = new Sideable<InstrumentSelectionData> { Left = new InstrumentSelectionData
            {
                Programs = new ProgramConfiguration { ProgramSetups = new[] { new ProgramSetup { ProgramId = ProgramId.P1, ProgramTemplate = "PTM.ProgramTemplate.General", RationaleName = "FVM.FittingRationale.VACPlus" } } },
            } };
            create.Session.HISystemConfiguration = Settings("Off");
            create.Commit();
        }

        // The phone stream's power bass (179's accessories), on the bass boost strength the prescription writes.
        string path = new Galmeria.Phoenix.BusinessLogic.TrimmerEngine.TrimmerLocator(SystemPart.HearingInstrument, StrictSide.Left, null, "PowerBass", "PowerBassStreamerPhone").ToString();
        // One path in, so exactly one trimmer is expected back. Its possible values are listed in
        // this fixed order, from Off up to High.
        var before = Assert.Single(trimmers.GetTrimmers(SessionId, new[] { path }));
        Assert.Equal("Off", before.Value);
        Assert.Equal(new[] { "Off", "Low", "Medium", "High" }, before.PossibleValues);

        // The undo action is recorded before ModifyTrimmer. That ordering is what lets
        // Undo(SessionId, 1) below bring the value back from High to Off.
        undoRedo.CreateUndoAction(SessionId, "Power bass on");
        trimmers.ModifyTrimmer(SessionId, new[] { new Trimmer { Path = path, Value = "High" } });
        Assert.Equal("High", Assert.Single(trimmers.GetTrimmers(SessionId, new[] { path })).Value);

        undoRedo.Undo(SessionId, 1);
        Assert.Equal("Off", Assert.Single(trimmers.GetTrimmers(SessionId, new[] { path })).Value);
    }

    /// <summary>
    /// The installed acoustics the MPO trimmer converts the MPO register in situ with (on the standard specification
    /// frequencies): no hook correction and no pressure division correction (the alternative acoustics respond flat), a
    /// 10 mm vent as long as the standard vent, no leak, and an internal and external vent response of 0 dB for the
    /// vent diameters 1 and 2 mm (the instrument's 1.8 mm vent lies between them).
    /// </summary>
    internal static Dictionary<string, object> AcousticsConstants()
    {
        // new double[] starts out all zeros, so flat is a 0 dB curve with one entry per standard
        // specification frequency.
        var frequencies = AudiologicalConstants.StandardSpecificationFrequencies;
        var flat = new double[frequencies.Length];
        // The PDC entry is a pair of rows: the frequencies, then the matching corrections, all 0
        // dB.
        return new Dictionary<string, object>
        {
            ["HWIP.HookCorrection"] = flat,
            ["ASTHI.PDC"] = new[] { frequencies, flat },
            ["ASTHI.VentLength"] = 10.0,
            ["ASTHI.StandardVentLength"] = 10.0,
            ["ASTHI.LeakEquivalentDiameter"] = 0.0,
            ["ASTHI.VentResponseDiameters"] = new[] { 1.0, 2.0 },
            ["ASTHI.VentResponseInternal"] = new[] { flat, flat },
            ["ASTHI.VentResponseExternal"] = new[] { flat, flat },
        };
    }

    /// <summary>The given fitted session (an adult's) over the installed model of the fine-tuning assistant's tests with these acoustics.</summary>
    internal static IServiceProvider ComposeFitted(SessionData session)
    {
        // ToDictionary throws on duplicate keys, so none of the acoustics keys may already be
        // among FineTuningAssistantTests' constants.
        var constants = FineTuningAssistantTests.Constants().Concat(AcousticsConstants()).ToDictionary(c => c.Key, c => c.Value);
        // The tuple holds the constants, no prod-regs map (null) and the HIPC properties. The
        // first-fit test passes FirstFitProdRegsMap in the middle slot instead.
        var provider = Composition.TransferSettingsBusinessLogic(new RecordingEventBroker(), new Dictionary<(string, string), System.Xml.Linq.XElement>(),
            FineTuningAssistantTests.Variants(), (constants, null, FineTuningAssistantTests.HipcProperties()));
        // Only these parts of the given session are copied into the stored one. The client data is
        // replaced with a fixed adult patient.
        Assert.True(provider.GetRequiredService<ISessionStorage>().TryGetOrCreateSessionForWrite(session.SessionId, out var create));
        using (create)
        {
            create.Session.SessionId = session.SessionId;
            create.Session.TemporaryData = session.TemporaryData;
            create.Session.FittingControlState = session.FittingControlState;
            create.Session.InstrumentSelection = session.InstrumentSelection;
            create.Session.HISystemConfiguration = session.HISystemConfiguration;
            // 600 months is 50 years, which makes the patient an adult.
            create.Session.ClientData = new ClientData { ClinicalPatient = new ClinicalPatient { AgeInMonths = 600 } };
            create.Commit();
        }

        return provider;
    }

    /// <summary>
    /// Reads the committed session and takes program P1's unit named Gain. Single throws if P1 or
    /// that unit is missing or appears twice.
    /// </summary>
    private static ProdRegsUnit GainUnit(ISessionStorage storage) => storage.GetSessionForRead(SessionId).HISystemConfiguration.HIProdRegs.Left.ProgramUnits
        .Single(p => p.ProgramId == ProgramId.P1).ProgramUnits.Single(u => u.Name == "Gain");

    /// <summary>
    /// The fitting grid's gain matrix (Gain/Gain) of the fitted program: 2 dB more at 1 kHz moves the gain map there only.
    /// </summary>
    [Fact]
    public void TheFittingGridsGainIsRaisedInOneBand()
    {
        var provider = ComposeFitted(FineTuningAssistantTests.Fitted(SessionId));
        var trimmers = provider.GetRequiredService<ITrimmerManager>();
        // Giving ProgramSlot.P1 makes this a program-scoped locator, unlike the power bass path,
        // which passes null for the program.
        string path = new Galmeria.Phoenix.BusinessLogic.TrimmerEngine.TrimmerLocator(SystemPart.HearingInstrument, StrictSide.Left, ProgramSlot.P1, "Gain", "Gain").ToString();
        var gain = Assert.Single(trimmers.GetMatrixTrimmers(SessionId, new[] { path }));

        trimmers.ModifyMatrixTrimmer(SessionId, new[] { new MatrixTrimmerDelta
        {
            // StepNumber 2 raises the selected cells by 2 dB. The selection has one row per row of
            // the trimmer's value, and each row is true only in the 1000 Hz column. For example, a
            // map at 20 dB everywhere becomes 22 at 1 kHz and stays 20 elsewhere.
            Path = gain.Path, Grid = gain.Grid, StepNumber = 2,
            GridSelection = gain.Value.Select(_ => gain.Grid.Frequencies.Select(frequency => frequency == 1000).ToArray()).ToArray(),
        } });

        var map = GainUnit(provider.GetRequiredService<ISessionStorage>()).MatrixDouble.Single(m => m.Name == "Map").Value;
        // The stored map's columns are indexed through FineTuningAssistantTests.Bands, not through
        // the trimmer grid's frequencies.
        Assert.Equal(22, map[0][Array.IndexOf(FineTuningAssistantTests.Bands, 1000)]);
        Assert.Equal(20, map[0][0]);
    }

    /// <summary>
    /// The tests' instrument model with the units a first fit prescribes for the fitting grid and the bimodal controls: the
    /// general feedback limit, real-ear compensation, adaptation manager and volume control, and program 1's gain, vent
    /// compensation, anti-feedback, adaptation manager step changes, volume control and bimodal fitting.
    /// </summary>
    private static readonly System.Xml.Linq.XElement FirstFitProdRegsMap = System.Xml.Linq.XElement.Parse(
        "<ProdRegs><Units>" +
        "<Unit Name='FeedbackLimit' ProdRegsScope='General'><Properties><Property Name='GainLimitFor0dBLoopgain' Type='VectorDouble'/><Property Name='LimitHasBeenMeasured' Type='Boolean'/></Properties></Unit>" +
        "<Unit Name='RealEarCompensation' ProdRegsScope='General'><Properties><Property Name='RECDD' Type='VectorDouble'/></Properties></Unit>" +
        "<Unit Name='AdaptationManagerGlobal' ProdRegsScope='General'><Properties><Property Name='Mode' Type='String'/><Property Name='StartStep' Type='Int'/>" +
        "<Property Name='EndStep' Type='Int'/><Property Name='CurrentStep' Type='Int'/><Property Name='AdaptationTimePerStep' Type='Int'/></Properties></Unit>" +
        "<Unit Name='VolumeControlGlobal' ProdRegsScope='General'><Properties><Property Name='ReserveGain' Type='String'><Restrictions><Restriction Value='5dB'/></Restrictions></Property>" +
        "<Property Name='Type' Type='String'><Restrictions><Restriction Value='SmallLinear'/></Restrictions></Property>" +
        "<Property Name='VolumeControlMinLimitHCP' Type='Double'/><Property Name='VolumeControlMaxLimitHCP' Type='Double'/></Properties></Unit>" +
        "<Unit Name='Gain' ProdRegsScope='Program'><Properties><Property Name='KP' Type='VectorDouble'/><Property Name='KpMedium' Type='VectorDouble'/><Property Name='KpLoud' Type='VectorDouble'/>" +
        "<Property Name='KpVeryLoud' Type='VectorDouble'/><Property Name='Map' Type='MatrixDouble'/><Property Name='PrescribedSoftGain' Type='VectorDouble'/><Property Name='Mpo' Type='VectorDouble'/></Properties></Unit>" +
        "<Unit Name='VentCompensation' ProdRegsScope='Program'><Properties><Property Name='Full' Type='MatrixDouble'/><Property Name='AppliedLinear' Type='MatrixDouble'/><Property Name='AppliedNonLinear' Type='MatrixDouble'/></Properties></Unit>" +
        "<Unit Name='AntiFeedback' ProdRegsScope='Program'><Properties><Property Name='On' Type='String'/><Property Name='Mode' Type='String'/><Property Name='FeedbackLimit' Type='VectorDouble'/></Properties></Unit>" +
        "<Unit Name='AdaptationManager' ProdRegsScope='Program'><Properties><Property Name='CurrentStepChange' Type='MatrixDouble'/><Property Name='PrescribedStepChange' Type='MatrixDouble'/></Properties></Unit>" +
        "<Unit Name='VolumeControl' ProdRegsScope='Program'><Properties><Property Name='VolumeControlMinLimitLocal' Type='Double'/><Property Name='VolumeControlMaxLimitLocal' Type='Double'/></Properties></Unit>" +
        "<Unit Name='BiModal' ProdRegsScope='Program'><Properties><Property Name='FrequencyCutoffActive' Type='String'/><Property Name='FrequencyCutoffThreshold' Type='String'/></Properties></Unit>" +
        "</Units><ProgramTemplateGroups><ProgramTemplateGroup><ProgramTemplate Name='PTM.Template.General'/><Units><Unit Link='Gain'/><Unit Link='VentCompensation'/>" +
        "<Unit Link='AntiFeedback'/><Unit Link='AdaptationManager'/><Unit Link='VolumeControl'/><Unit Link='BiModal'/></Units></ProgramTemplateGroup></ProgramTemplateGroups></ProdRegs>");

    /// <summary>
    /// After a first fit through the prescription engine (an adult's audiogram, NAL-NL2), fine-tuning offers the fitting grid,
    /// whose 2 dB more at 1 kHz moves the gain map there only, and the bimodal cutoff threshold the prescription set.
    /// </summary>
    [Fact]
    public void AFirstFitOffersTheFittingGridAndTheBimodalCutoff()
    {
        // This composition passes FirstFitProdRegsMap where ComposeFitted passes null. The
        // prescription engine resolved from this provider produces the settings that are then
        // stored.
        var provider = Composition.TransferSettingsBusinessLogic(new RecordingEventBroker(), new Dictionary<(string, string), System.Xml.Linq.XElement>(), FineTuningAssistantTests.Variants(),
            (FineTuningAssistantTests.Constants().Concat(AcousticsConstants()).ToDictionary(c => c.Key, c => c.Value), FirstFitProdRegsMap, FineTuningAssistantTests.HipcProperties()));
        var prescription = provider.GetRequiredService<IPrescriptionEngine>();
        var session = FineTuningAssistantTests.Fitted(SessionId);
        // Left-only air-conduction audiogram with six frequencies, rising from 20 dB at 250 Hz to
        // 70 dB at 8 kHz.
        session.ClientData = new ClientData { ClinicalPatient = new ClinicalPatient
        {
            AgeInMonths = 600, Gender = GenderId.Female, FittingRationaleId = "FVM.FittingRationale.NALNL2",
            MeasuredAudiograms = new Sideable<AudiogramSet> { Left = new AudiogramSet
            {
                ACAudiogram = new Audiogram { Frequencies = new double[] { 250, 500, 1000, 2000, 4000, 8000 }, Values = new double[] { 20, 25, 35, 50, 65, 70 } },
            } },
        } };
        var preferences = new HcpPreferenceData { AdultDefaultRationale = "FVM.FittingRationale.NALNL2" };
        // The patient data is converted once and reused for both prescription calls.
        var patient = session.ClientData.ClinicalPatient.ToClinicalPatientData();
        // Programs are prescribed first because PrescribeProdRegs below reads
        // session.InstrumentSelection, which holds those programs only after this assignment.
        session.InstrumentSelection.Left.Programs = prescription.PrescribePrograms(patient, preferences,
            new Sideable<HipcConfiguration> { Left = session.InstrumentSelection.Left.InstrumentKey }, "FVM.FittingRationale.NALNL2").Left;
        session.HISystemConfiguration = prescription.PrescribeProdRegs(patient, session.InstrumentSelection, preferences, AdaptationStep.Prescribe);
        var storage = provider.GetRequiredService<ISessionStorage>();
        Assert.True(storage.TryGetOrCreateSessionForWrite(SessionId, out var create));
        using (create)
        {
            create.Session.SessionId = SessionId;
            create.Session.TemporaryData = session.TemporaryData;
            create.Session.FittingControlState = session.FittingControlState;
            create.Session.ClientData = session.ClientData;
            create.Session.HcpPreferences = preferences;
            create.Session.InstrumentSelection = session.InstrumentSelection;
            create.Session.HISystemConfiguration = session.HISystemConfiguration;
            create.Commit();
        }

        var trimmers = provider.GetRequiredService<ITrimmerManager>();
        var gain = Assert.Single(trimmers.GetMatrixTrimmers(SessionId, [new Galmeria.Phoenix.BusinessLogic.TrimmerEngine.TrimmerLocator(SystemPart.HearingInstrument, StrictSide.Left, ProgramSlot.P1, "Gain", "Gain").ToString()]));
        var band = Array.IndexOf(FineTuningAssistantTests.Bands, 1000);
        // The baseline is copied row by row, so it keeps the values as first read even if the
        // stored arrays are the ones later changed.
        var before = GainUnit(storage).MatrixDouble.Single(m => m.Name == "Map").Value.Select(row => row.ToArray()).ToArray();
        trimmers.ModifyMatrixTrimmer(SessionId, [new MatrixTrimmerDelta
        {
            Path = gain.Path, Grid = gain.Grid, StepNumber = 2,
            GridSelection = gain.Value.Select(_ => gain.Grid.Frequencies.Select(frequency => frequency == 1000).ToArray()).ToArray(),
        }]);

        var map = GainUnit(storage).MatrixDouble.Single(m => m.Name == "Map").Value;
        // The expectation is relative to whatever the prescription wrote. If 1 kHz was prescribed
        // at 18 dB, it must now read 20, while band 0 keeps its prescribed value.
        Assert.Equal(before[0][band] + 2, map[0][band]);
        Assert.Equal(before[0][0], map[0][0]);
        var cutoff = Assert.Single(trimmers.GetTrimmers(SessionId, [new Galmeria.Phoenix.BusinessLogic.TrimmerEngine.TrimmerLocator(SystemPart.HearingInstrument, StrictSide.Left, ProgramSlot.P1, "BiModal", "FrequencyCutoffThreshold").ToString()]));
        // The prescription set the bimodal cutoff threshold, and the trimmer reports it as the
        // string "6000".
        Assert.Equal("6000", cutoff.Value);
    }

    [Fact]
    public void TheMpoIsLoweredThroughItsMatrixTrimmerAndTheChangeIsUndone()
    {
        var provider = ComposeFitted(FineTuningAssistantTests.Fitted(SessionId));
        var storage = provider.GetRequiredService<ISessionStorage>();
        var trimmers = provider.GetRequiredService<ITrimmerManager>();
        var undoRedo = provider.GetRequiredService<IUndoRedoManager>();

        // Rereads storage on every call, so it returns the MPO vector as stored at the moment it
        // is called.
        double[] Mpo() => GainUnit(storage).VectorDouble.Single(v => v.Name == "Mpo").Value;
        // The MPO matrix trimmer sits on the Gain unit, and its property name is given in capitals
        // here.
        string path = new Galmeria.Phoenix.BusinessLogic.TrimmerEngine.TrimmerLocator(SystemPart.HearingInstrument, StrictSide.Left, ProgramSlot.P1, "Gain", "MPO").ToString();
        var mpo = Assert.Single(trimmers.GetMatrixTrimmers(SessionId, new[] { path }));
        // Shown in situ: the register plus the vent compensation and the internal vent response (both 0 dB here).
        Assert.Equal(110, mpo.Value[0][Array.IndexOf(mpo.Grid.Frequencies, 1000)]);

        undoRedo.CreateUndoAction(SessionId, "MPO lower");
        trimmers.ModifyMatrixTrimmer(SessionId, new[] { new MatrixTrimmerDelta
        {
            // StepNumber -3 lowers the selection by 3 dB. Unlike the gain grid, the selection is a
            // single row, true only at 1000 Hz.
            Path = mpo.Path, Grid = mpo.Grid, StepNumber = -3,
            GridSelection = new[] { mpo.Grid.Frequencies.Select(frequency => frequency == 1000).ToArray() },
        } });
        // Captured before the undo, because Mpo() called afterwards returns the restored values.
        var lowered = Mpo();

        undoRedo.Undo(SessionId, 1);

        // 3 dB less MPO in the 1 kHz band only; back to 110 dB after the undo.
        Assert.Equal(107, lowered[Array.IndexOf(FineTuningAssistantTests.Bands, 1000)]);
        // Band 0 is outside the selection and keeps 110 dB.
        Assert.Equal(110, lowered[0]);
        // After the undo, every band is back to 110 dB, including the 1 kHz band.
        Assert.All(Mpo(), value => Assert.Equal(110, value));
    }
}
