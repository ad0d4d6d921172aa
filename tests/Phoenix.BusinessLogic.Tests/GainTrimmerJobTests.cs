/*
 * Writes a fitted session straight into session storage, then reads program 1's
 * "GainLimitedToFeedback" matrix trimmer through the trimmer manager. The constants make the
 * acoustic transformation nearly neutral: the vent equals the standard length, there is no leak,
 * and the vent responses are all zero. A flat 20 dB gain map should therefore come back as about
 * 20 dB in situ. The neighboring units (feedback limit, vent compensation, anti-feedback,
 * adaptation manager, volume control) are all filled with neutral values. The session must be
 * committed under id "fitting" before the trimmer manager is queried with that same id.
 */
using System.Xml.Linq;
using Galmeria.Phoenix;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.SessionStorage;
using Galmeria.Phoenix.BusinessLogic.TrimmerManager;
using Microsoft.Extensions.DependencyInjection;
using Syrora.AudiologyService;

namespace Phoenix.BusinessLogic.Tests;

public class GainTrimmerJobTests
{
    /// <summary>
    /// Reuses the 16 center frequencies, so every vector has 16 entries and every matrix row has 16
    /// entries.
    /// </summary>
    private static readonly double[] Bands = FirstFitJobTests.Bands;

    /// <summary>
    /// Builds four level rows of 16 equal entries; for example, Matrix(20) gives four rows of
    /// sixteen 20s.
    /// </summary>
    private static double[][] Matrix(double value) => Enumerable.Range(0, 4).Select(_ => Enumerable.Repeat(value, Bands.Length).ToArray()).ToArray();

    /// <summary>
    /// Builds a named per-band vector of 16 equal values, such as the KP vector of sixteen 40s.
    /// </summary>
    private static VectorDoubleProdRegs Vector(string name, double value) => new VectorDoubleProdRegs { Name = name, Value = Enumerable.Repeat(value, Bands.Length).ToArray() };

    /// <summary>
    /// The gain matrix in situ of a fitted program (VAC+), as the response engine reads it: through the acoustical transformation,
    /// over the adult open-ear gain the program's real-ear constants give.
    /// </summary>
    [Fact]
    public void TheGainTrimmerOfAFittedSessionIsReadThroughTheTransformation()
    {
        var constants = PrescriptionComposition.Constants();
        // Lists 17 crossover frequencies, one more than the 16 bands, so each band center lies
        // between two of them (250 Hz between 200 and 280; 8000 Hz between 7100 and 9000).
        constants["ASTHI.GainMPOInterfaceCrossoverFrequencies"] = new double[] { 200, 280, 355, 450, 560, 710, 900, 1120, 1400, 1800, 2240, 2800, 3550, 4500, 5600, 7100, 9000 };
        // The instrument's acoustics: a vent as long as the standard one, no leak, a flat vent response.
        var flat = new double[AudiologicalConstants.StandardSpecificationFrequencies.Length];
        // A vent length equal to the standard length, together with a zero leak diameter, leaves
        // no vent or leak correction to apply.
        constants["ASTHI.VentLength"] = 10.0;
        constants["ASTHI.StandardVentLength"] = 10.0;
        constants["ASTHI.LeakEquivalentDiameter"] = 0.0;
        constants["ASTHI.VentResponseDiameters"] = new[] { 1.0, 2.0 };
        // Both vent diameters get a response of all zeros, one entry per standard specification
        // frequency.
        constants["ASTHI.VentResponseInternal"] = new[] { flat, flat };
        constants["ASTHI.VentResponseExternal"] = new[] { flat, flat };
        // The kneepoint rows are 40 + 15 × level: 40, 55, 70 and 85 dB in every band. These match
        // the KP, KpMedium, KpLoud and KpVeryLoud vectors of the stored Gain unit.
        constants["CCP.PR_KPLevels"] = Matrix(0).Select((_, level) => Enumerable.Repeat(40.0 + 15 * level, Bands.Length).ToArray()).ToArray();
        // Uses an empty ProdRegs map with 16 fitting bands and the microphone path switched on.
        // ClientJobTests' recording broker is registered as the event broker.
        using var provider = PrescriptionComposition.Compose(constants, new XElement("ProdRegs"),
            new Dictionary<string, string[]>
            {
                ["FVM.FittingBands"] = new[] { "FVM.FittingBands.Bands16" },
                ["FVM.UserProgramTemplates"] = new[] { "PTM.Template.General" },
                ["PTM.ProgramSlot"] = new[] { "PTM.ProgramSlot.Slot1" },
                ["PTM.MicPathInputGain"] = new[] { "PTM.MicPathInputGain.On" },
            }, null, null,
            services => services.AddSingleton<Galmeria.Phoenix.BusinessLogic.EventBroker.IFittingEngineEventBroker>(new ClientJobTests.RecordingEventBroker()));
        var storage = provider.GetRequiredService<ISessionStorage>();
        var instruments = FirstFitJobTests.LeftInstrument();
        // Program 1's rationale becomes VACPlus, whose real-ear constants are applied when the
        // trimmer is read.
        instruments.Left.Programs.ProgramSetups[0].RationaleName = "FVM.FittingRationale.VACPlus";
        // The write handle is disposed at the end of the using block; all fields are set and
        // Commit is called before that happens.
        Assert.True(storage.TryGetOrCreateSessionForWrite("fitting", out var create));
        using (create)
        {
            create.Session.SessionId = "fitting";
            create.Session.TemporaryData = new GenericSystemData();
            create.Session.FittingControlState = new FittingControlState { ActiveProgram = ProgramId.P1 };
            // Both real-ear data origins are Predicted, so the average ear from the program's
            // constants is used.
            create.Session.ClientData = new ClientData
            {
                ClinicalPatient = new ClinicalPatient
                {
                    AgeInMonths = 600,
                    Gender = GenderId.Female,
                    RealEarData = new Sideable<RealEarData> { Left = new RealEarData { DataOriginREUG = RealEarDataOrigin.Predicted, DataOriginRECD = RealEarDataOrigin.Predicted } },
                },
                SocialClient = new SocialClient(),
            };
            create.Session.InstrumentSelection = instruments;
            // The feedback limit is 45 dB and marked unmeasured, and anti-feedback is off, for the
            // 20 dB map.
            create.Session.HISystemConfiguration = new SystemProdRegs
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
                        // P1 matches both the session's active program and ProgramSlot.P1 in the
                        // locator read below.
                        ProgramId = ProgramId.P1,
                        ProgramUnits = new[]
                        {
                            new ProdRegsUnit { Name = "Gain", MatrixDouble = new[] { new MatrixDoubleProdRegs { Name = "Map", Value = Matrix(20) } },
                                VectorDouble = new[] { Vector("KP", 40), Vector("KpMedium", 55), Vector("KpLoud", 70), Vector("KpVeryLoud", 85) } },
                            new ProdRegsUnit { Name = "VentCompensation", MatrixDouble = new[] { new MatrixDoubleProdRegs { Name = "AppliedLinear", Value = Matrix(0) }, new MatrixDoubleProdRegs { Name = "AppliedNonLinear", Value = Matrix(0) } } },
                            new ProdRegsUnit { Name = "AntiFeedback", StringValue = new[] { new StringProdRegs { Name = "On", Value = "false" }, new StringProdRegs { Name = "Mode", Value = "Default" } } },
                            new ProdRegsUnit { Name = "AdaptationManager", MatrixDouble = new[] { new MatrixDoubleProdRegs { Name = "CurrentStepChange", Value = Matrix(0) }, new MatrixDoubleProdRegs { Name = "PrescribedStepChange", Value = Matrix(0) } } },
                            new ProdRegsUnit { Name = "VolumeControl", DoubleValue = new[] { new DoubleProdRegs { Name = "VolumeControlMaxLimitLocal", Value = 0 }, new DoubleProdRegs { Name = "VolumeControlMinLimitLocal", Value = 0 } } },
                        },
                    } },
                } },
            }.GenerateLocators();
            create.Commit();
        }

        // The locator names the left hearing instrument, slot P1, unit "Gain" and trimmer
        // "GainLimitedToFeedback". Its string form is the path handed to the trimmer manager.
        string path = new Galmeria.Phoenix.BusinessLogic.TrimmerEngine.TrimmerLocator(SystemPart.HearingInstrument, StrictSide.Left, ProgramSlot.P1, "Gain", "GainLimitedToFeedback").ToString();
        // Assert.Single requires exactly one matrix trimmer back for the single path.
        var gain = Assert.Single(provider.GetRequiredService<ITrimmerManager>().GetMatrixTrimmers("fitting", new[] { path }));

        // The average ear of the program's real-ear constants (predicted REUG and RECD): in situ the map's 20 dB at every level
        // and band, the vent's path adding less than 0.05 dB.
        Assert.All(gain.Value.SelectMany(level => level), value => Assert.Equal(20, value, 1));
    }
}
