/*
 * Checks that AutoFit's gain adjuster raises program 1's Gain map where a measured output falls
 * short of a real-ear target. Fitted builds a session whose left instrument carries the production
 * registers the adjuster reads and writes, each sized to the composition's bands. The test
 * overrides two constants and composes the prescription services with 16-band, General-template
 * variants. It passes one left-side input holding target and LTASS spectra, then reads the Gain
 * map back from the session object it passed in, which the adjuster changes in place.
 */
using Galmeria.Phoenix;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.AutoFitEngine;
using Microsoft.Extensions.DependencyInjection;

namespace Phoenix.BusinessLogic.Tests;

public class AutoFitGainJobTests
{
    /// <summary>
    /// Every vector and matrix row built below has one value per entry of this array, so the
    /// registers match the band count the composition uses.
    /// </summary>
    private static readonly double[] Bands = PrescriptionComposition.Bands;

    /// <summary>
    /// Four rows of Bands.Length equal values. This is the same shape as the four-row
    /// CCP.PR_KPLevels constant the test sets.
    /// </summary>
    private static double[][] Matrix(double value) => Enumerable.Range(0, 4).Select(_ => Enumerable.Repeat(value, Bands.Length).ToArray()).ToArray();

    /// <summary>
    /// A named register that holds the same value in every band, for example Mpo at 110 in each of
    /// the Bands.Length entries.
    /// </summary>
    private static VectorDoubleProdRegs Vector(string name, double value) => new VectorDoubleProdRegs { Name = name, Value = Enumerable.Repeat(value, Bands.Length).ToArray() };

    /// <summary>A fitted left instrument (program 1) with the registers of its Gain, vent compensation, anti-feedback,
    /// feedback-limit, adaptation-manager, volume-control and real-ear units.</summary>
    private static SessionData Fitted() => new SessionData
    {
        SessionId = "autofit",
        TemporaryData = new GenericSystemData(),
        FittingControlState = new FittingControlState { ActiveProgram = ProgramId.P1 },
        InstrumentSelection = new Sideable<InstrumentSelectionData> { Left = new InstrumentSelectionData
        {
            InstrumentKey = new HipcConfiguration { Properties = new PropertyBase[]
            {
                new StringProperty { Name = "HIPC.FittingLevel", Value = "HIPC.FittingLevel.Level85" },
                new StringProperty { Name = "HIPC.HearingDeviceType", Value = "HIPC.HearingDeviceType.HI" },
                new StringProperty { Name = "HIPC.Earpiece", Value = "HIPC.Earpiece.Mould" },
                new StringProperty { Name = "HIPC.Vent", Value = "HIPC.Vent.Vent1Point8mm" },
                new StringProperty { Name = "HIPC.InternalInstrumentModel", Value = ProductModels.InternalInstrumentModel },
                new VersionProperty { Name = "ReleasePackageVersion", Value = ProductModels.ReleasePackageVersion },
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
                    // Program units are keyed by ProgramId. P1 here matches the active program and
                    // the single ProgramSetup, and the test later looks up P1 to read the Gain
                    // map.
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
    /// AutoFit to a real-ear target: where the measured output (LTASS) is below the target, the gain of program 1 is raised
    /// through the GainStigLimitedToFeedback matrix trimmer (gain legalized, limited to the feedback limit).
    /// </summary>
    [Fact]
    public void AutoFitRaisesTheGainWhereTheMeasuredOutputIsBelowTheTarget()
    {
        // Starts from the composition's constants and replaces two entries, so every other
        // constant keeps its default.
        var constants = PrescriptionComposition.Constants();
        // Seventeen crossover frequencies are given alongside the FittingBands.Bands16 variant
        // below.
        constants["ASTHI.GainMPOInterfaceCrossoverFrequencies"] = new double[] { 200, 280, 355, 450, 560, 710, 900, 1120, 1400, 1800, 2240, 2800, 3550, 4500, 5600, 7100, 9000 };
        // Each of the four KP levels (40, 55, 70, 85) is repeated across every band. This gives
        // four rows, matching the four KP vectors in the Gain unit.
        constants["CCP.PR_KPLevels"] = new[] { 40.0, 55.0, 70.0, 85.0 }.Select(level => Enumerable.Repeat(level, Bands.Length).ToArray()).ToArray();
        // The template and slot variants mirror the General template and P1 setup in Fitted. The
        // Bands16 variant fixes the fitting band count.
        using var provider = PrescriptionComposition.Compose(constants, null, new Dictionary<string, string[]>
        {
            ["FVM.FittingBands"] = new[] { "FVM.FittingBands.Bands16" },
            ["FVM.UserProgramTemplates"] = new[] { "PTM.Template.General" },
            ["PTM.ProgramSlot"] = new[] { "PTM.ProgramSlot.Slot1" },
            ["PTM.MicPathInputGain"] = new[] { "PTM.MicPathInputGain.On" },
        }, null, null,
            _ => { });
        // The adjuster writes into this object, so the same reference is read afterwards to see
        // the new map.
        var session = Fitted();
        // Target and LTASS share these six frequencies, so the shortfall is their difference at
        // each position.
        var frequencies = new double[] { 250, 500, 1000, 2000, 4000, 8000 };

        // The shortfall is target minus LTASS: 65−61=4 dB at 1 and 2 kHz, and 0 dB at 250, 500,
        // 4000 and 8000 Hz.
        var output = provider.GetRequiredService<IInstrumentGainAdjuster>().SetGainToTarget(session, new IInstrumentGainAdjusterInput[]
        {
            new InstrumentGainAdjusterInput
            {
                // Only the left side is given, which is why SidesAffected is expected to hold Left
                // alone.
                Side = StrictSide.Left,
                Target = new Spectrum { Frequencies = frequencies, Values = new double[] { 60, 60, 65, 65, 60, 60 } },
                Ltass = new Spectrum { Frequencies = frequencies, Values = new double[] { 60, 60, 61, 61, 60, 60 } },
            },
        });

        Assert.Equal(new[] { StrictSide.Left }, output.SidesAffected);
        var map = session.HISystemConfiguration.HIProdRegs.Left.ProgramUnits.Single(p => p.ProgramId == ProgramId.P1)
            .ProgramUnits.Single(u => u.Name == "Gain").MatrixDouble.Single(m => m.Name == "Map").Value;
        // 4 dB short at 1 and 2 kHz: 4 dB more gain there, at every level; none where the output meets the target.
        Assert.Equal(24, map[0][Array.IndexOf(Bands, 2000.0)]);
        // Row 0, band 0 keeps its starting 20: at the low frequencies the target and LTASS are
        // both 60, so nothing is added.
        Assert.Equal(20, map[0][0]);
    }
}
