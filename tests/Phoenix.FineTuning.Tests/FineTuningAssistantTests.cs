/*
 * Builds a fitted left instrument in session storage on a composed business-logic container, then
 * runs the fine-tuning assistant from start to finish. The test reads the fine-tuning tree, picks
 * one enabled left-side solution by its id, applies it and checks the Gain unit's Map matrix. The
 * internal helpers supply the instrument model's constants, the variant choices, the HIPC property
 * tables and the fitted session. The trimmer tests reuse them. The session has to be written and
 * committed before the assistant is resolved, because every assistant call names the session only
 * by its id.
 */
using System.Xml.Linq;
using Galmeria.Phoenix;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.FineTuningAssistant;
using Galmeria.Phoenix.BusinessLogic.SessionStorage;
using Microsoft.Extensions.DependencyInjection;

namespace Phoenix.FineTuning.Tests;

public class FineTuningAssistantTests
{
    /// <summary>
    /// Sixteen band centre frequencies in Hz, matching the Bands16 fitting-band variant. Every
    /// per-band vector and each matrix row in this file takes its length from this array, so
    /// changing the count resizes all the registers together.
    /// </summary>
    internal static readonly double[] Bands = { 250, 315, 400, 500, 630, 800, 1000, 1250, 1600, 2000, 2500, 3150, 4000, 5000, 6300, 8000 };

    /// <summary>
    /// Seventeen crossover frequencies, one more than Bands, so each band centre lies between two
    /// neighbours; for example, 250 Hz sits between 200 and 280.
    /// </summary>
    private static readonly double[] Crossovers = { 200, 280, 355, 450, 560, 710, 900, 1120, 1400, 1800, 2240, 2800, 3550, 4500, 5600, 7100, 9000 };

    /// <summary>The installed instrument model's constants the gain matrix trimmer and its legalization read.</summary>
    internal static Dictionary<string, object> Constants() => new()
    {
        ["ASTHI.GainMPOInterfaceCenterFrequencies"] = Bands,
        ["ASTHI.IGMaxInterfaceCenterFrequencies"] = Bands,
        ["ASTHI.GainMPOInterfaceCrossoverFrequencies"] = Crossovers,
        ["CCP.PR_KPLevels"] = new[] { 40.0, 55.0, 70.0, 85.0 }.Select(level => Enumerable.Repeat(level, Bands.Length).ToArray()).ToArray(),
        ["CACP.PredictedFeedbackLimit2"] = Enumerable.Repeat(45.0, Bands.Length).ToArray(),
        ["FSPlatform.MinStIGSoft"] = 0.0,
        ["FSPlatform.LFDelta"] = 0.0,
    };

    /// <summary>
    /// One chosen variant per feature key, each a single-element array. The 16-band fitting-band
    /// choice must agree with the length of Bands, or the register sizes and the model disagree.
    /// </summary>
    internal static Dictionary<string, string[]> Variants() => new()
    {
        ["FVM.FittingBands"] = new[] { "FVM.FittingBands.Bands16" },
        ["FVM.UserProgramTemplates"] = new[] { "PTM.Template.General" },
        ["PTM.ProgramSlot"] = new[] { "PTM.ProgramSlot.Slot1" },
        ["PTM.MicPathInputGain"] = new[] { "PTM.MicPathInputGain.On" },
    };

    /// <summary>
    /// Property tables keyed by the HIPC values that Fitted puts on the instrument key. This lets
    /// the vent, fitting level and earpiece each resolve, for example Level85 to Level "85" and the
    /// 1.8 mm vent to EquivalentDiameter "1.8".
    /// </summary>
    internal static Dictionary<string, Dictionary<string, string>> HipcProperties() => new()
    {
        ["HIPC.Vent.Vent1Point8mm"] = new() { ["EquivalentDiameter"] = "1.8" },
        ["HIPC.FittingLevel.Level85"] = new() { ["Level"] = "85" },
        ["HIPC.Earpiece.Mould"] = new() { ["Type"] = "Mould" },
    };

    /// <summary>
    /// Four rows, the same count as the four levels in CCP.PR_KPLevels (40, 55, 70, 85). Each row
    /// has one value per band, and every cell holds the given value.
    /// </summary>
    private static double[][] Matrix(double value) => Enumerable.Range(0, 4).Select(_ => Enumerable.Repeat(value, Bands.Length).ToArray()).ToArray();

    /// <summary>
    /// A per-band vector register with every band set to the same value, named after the register
    /// it fills.
    /// </summary>
    private static VectorDoubleProdRegs Vector(string name, double value) => new VectorDoubleProdRegs { Name = name, Value = Enumerable.Repeat(value, Bands.Length).ToArray() };

    /// <summary>A fitted left instrument (program 1) with the registers of its Gain, vent compensation, anti-feedback,
    /// feedback-limit, adaptation-manager, volume-control and real-ear units.</summary>
    internal static SessionData Fitted(string id) => new SessionData
    {
        SessionId = id,
        TemporaryData = new GenericSystemData(),
        FittingControlState = new FittingControlState { ActiveProgram = ProgramId.P1 },
        InstrumentSelection = new Sideable<InstrumentSelectionData> { Left = new InstrumentSelectionData
        {
            InstrumentGeneration = "1.0",
            InstrumentKey = new HipcConfiguration { Properties = new PropertyBase[]
            {
                new StringProperty { Name = "HIPC.FittingLevel", Value = "HIPC.FittingLevel.Level85" },
                new StringProperty { Name = "HIPC.HearingDeviceType", Value = "HIPC.HearingDeviceType.HI" },
                new StringProperty { Name = "HIPC.Earpiece", Value = "HIPC.Earpiece.Mould" },
                new StringProperty { Name = "HIPC.Vent", Value = "HIPC.Vent.Vent1Point8mm" },
                new StringProperty { Name = "HIPC.InternalInstrumentModel", Value = global::Phoenix.BusinessLogic.Tests.ProductModels.InternalInstrumentModel },
                new VersionProperty { Name = "ReleasePackageVersion", Value = global::Phoenix.BusinessLogic.Tests.ProductModels.ReleasePackageVersion },
            } },
            Programs = new ProgramConfiguration { ProgramSetups = new[] { new ProgramSetup { ProgramId = ProgramId.P1, ProgramTemplate = "PTM.Template.General", RationaleName = "FVM.FittingRationale.NALNL2" } } },
        } },
        HISystemConfiguration = new SystemProdRegs
        {
            BinauralUnits = Array.Empty<ProdRegsUnit>(),
            HIProdRegs = new Sideable<HIProdRegs> { Left = new HIProdRegs
            {
                GeneralUnits = new[]
                {
                    new ProdRegsUnit { Name = "FeedbackLimit", VectorDouble = new[] { Vector("GainLimitFor0dBLoopgain", 45) }, StringValue = new[] { new StringProdRegs { Name = "LimitHasBeenMeasured", Value = "False" } } },
                    new ProdRegsUnit { Name = "RealEarCompensation", VectorDouble = new[] { Vector("RECDD", 0) } },
                    new ProdRegsUnit { Name = "AdaptationManagerGlobal", StringValue = new[] { new StringProdRegs { Name = "Mode", Value = "Manual" } },
                        DoubleValue = new[] { new DoubleProdRegs { Name = "CurrentStep", Value = 0 }, new DoubleProdRegs { Name = "EndStep", Value = 0 } } },
                    new ProdRegsUnit { Name = "VolumeControlGlobal", StringValue = new[] { new StringProdRegs { Name = "ReserveGain", Value = "5dB" }, new StringProdRegs { Name = "Type", Value = "SmallLinear" } } },
                },
                ProgramUnits = new[] { new ProgramProdRegs
                {
                    // P1 matches both the active program and the only program setup, so the Gain
                    // unit the test reads back later is found under this id.
                    ProgramId = ProgramId.P1,
                    ProgramUnits = new[]
                    {
                        new ProdRegsUnit { Name = "Gain", MatrixDouble = new[] { new MatrixDoubleProdRegs { Name = "Map", Value = Matrix(20) } },
                            VectorDouble = new[] { Vector("KP", 40), Vector("KpMedium", 55), Vector("KpLoud", 70), Vector("KpVeryLoud", 85), Vector("Mpo", 110) } },
                        new ProdRegsUnit { Name = "VentCompensation", MatrixDouble = new[] { new MatrixDoubleProdRegs { Name = "Full", Value = Matrix(0) },
                            new MatrixDoubleProdRegs { Name = "AppliedLinear", Value = Matrix(0) }, new MatrixDoubleProdRegs { Name = "AppliedNonLinear", Value = Matrix(0) } } },
                        new ProdRegsUnit { Name = "AntiFeedback", StringValue = new[] { new StringProdRegs { Name = "On", Value = "false" }, new StringProdRegs { Name = "Mode", Value = "Default" } },
                            VectorDouble = new[] { Vector("FeedbackLimit", 45) } },
                        new ProdRegsUnit { Name = "AdaptationManager", MatrixDouble = new[] { new MatrixDoubleProdRegs { Name = "CurrentStepChange", Value = Matrix(0) },
                            new MatrixDoubleProdRegs { Name = "PrescribedStepChange", Value = Matrix(0) } } },
                        new ProdRegsUnit { Name = "VolumeControl", DoubleValue = new[] { new DoubleProdRegs { Name = "VolumeControlMaxLimitLocal", Value = 0 }, new DoubleProdRegs { Name = "VolumeControlMinLimitLocal", Value = 0 } } },
                    },
                } },
            } },
        }.GenerateLocators(),
    };

    /// <summary>
    /// Gain starts at 20 dB in every cell through Matrix(20). The expected 18 at map[0][0] is
    /// therefore a 2 dB cut in the first row and band. The 20 at map[3][15] shows that the last
    /// row's highest band is untouched.
    /// </summary>
    [Fact]
    public void TheAssistantSuggestsAGainSolutionForAComplaintAndAppliesIt()
    {
        // Composes the container from the assistant manager's shipped configuration, keyed by unit
        // and element name, plus the variants. It also takes a tuple of constants and HIPC
        // properties whose middle entry is null.
        var provider = Composition.TransferSettingsBusinessLogic(new RecordingEventBroker(),
            new Dictionary<(string, string), XElement> { [("FineTuningAssistantManager", "Configuration")] = ResponseTests.Shipped("FineTuningAssistantManager") }, Variants(),
            (Constants(), null, HipcProperties()));
        var storage = provider.GetRequiredService<ISessionStorage>();
        var session = Fitted("session");
        // The assert fails the test if the session cannot be created for writing. The using block
        // disposes the write handle only after Commit has stored the copied fields.
        Assert.True(storage.TryGetOrCreateSessionForWrite(session.SessionId, out var create));
        using (create)
        {
            // Copies the fitted fields one by one into the session that storage created, rather
            // than replacing that object.
            create.Session.SessionId = session.SessionId;
            create.Session.TemporaryData = session.TemporaryData;
            create.Session.FittingControlState = session.FittingControlState;
            create.Session.InstrumentSelection = session.InstrumentSelection;
            create.Session.HISystemConfiguration = session.HISystemConfiguration;
            create.Commit();
        }

        // Resolved through DryIoc with the "Implementation" service key. The cast means the
        // composed provider must be a DryIoc resolver, or this throws.
        var assistant = DryIoc.Resolver.Resolve<IFineTuningAssistantManager>((DryIoc.IResolver)provider, "Implementation");
        // Flattens every category into the ids of enabled left-side solutions. NotEmpty fails
        // first if the tree offers nothing, before First would throw for the fixed id.
        var solutions = assistant.GetFineTuningTree("session").SelectMany(Solutions).ToArray();
        Assert.NotEmpty(solutions);
        var softer = solutions.First(id => id == "D27B6AB79104F884EE4B7720BA0F22D2A87752AD");

        // An empty path and a left-only Sideable apply the solution to the left instrument; the
        // right side is left null.
        assistant.ApplyFineTuning("session", new FineTuningAssistantPath(), new Sideable<string> { Left = softer });

        // Reads the result through a fresh read session from storage, so the assertions see what
        // ApplyFineTuning committed rather than the local session object.
        var map = storage.GetSessionForRead("session").HISystemConfiguration.HIProdRegs.Left.ProgramUnits.Single(p => p.ProgramId == ProgramId.P1)
            .ProgramUnits.Single(u => u.Name == "Gain").MatrixDouble.Single(m => m.Name == "Map").Value;
        // "Overall too loud": 2 dB less gain where the solution acts (soft level, lowest bands), the rest unchanged.
        Assert.Equal(18, map[0][0]);
        Assert.Equal(20, map[3][15]);
    }

    /// <summary>
    /// A null Solutions list counts as empty. The pattern skips a null Left, and "not false" lets
    /// IsEnabled values of true and null through.
    /// </summary>
    private static IEnumerable<string> Solutions(Category category) => category.Topics.SelectMany(topic => topic.Complaints)
        .SelectMany(complaint => complaint.Solutions ?? Array.Empty<Sideable<Solution>>()).Where(solution => solution.Left is { IsEnabled: not false }).Select(solution => solution.Left.Id);
}
