/*
 * Provides a shared adult female client and a shared left instrument for the other test classes,
 * and checks that the rationale calculator turns that client into a platform target. The test
 * builds the export container with one product-model constant: the 16 center frequencies in Bands.
 * It then resolves IRationaleCalculator and asks for the target of the left side's program 1. The
 * target has four gain rows and one MPO value per band.
 */
using Galmeria.Phoenix;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.RationaleEngine;
using Microsoft.Extensions.DependencyInjection;
using Syrora.AudiologyService;
using Syrora.MpConfig;

namespace Phoenix.BusinessLogic.Tests;

public class FirstFitJobTests
{
    /// <summary>
    /// Sixteen center frequencies in Hz. The test passes this array as the
    /// "ASTHI.GainMPOInterfaceCenterFrequencies" constant and expects the target's Frequencies to
    /// equal it exactly, so every per-band index below refers to this array (index 0 is 250 Hz,
    /// index 4 is 630 Hz).
    /// </summary>
    internal static readonly double[] Bands = { 250, 315, 400, 500, 630, 800, 1000, 1250, 1600, 2000, 2500, 3150, 4000, 5000, 6300, 8000 };

    /// <summary>
    /// Each call returns a new client, so callers can change its Audiometry or AgeInMonths (as
    /// GainJobTests does) without affecting other tests. Only the left air-conduction audiogram is
    /// filled in, rising from 20 dB at 250 Hz to 70 dB at 8 kHz.
    /// </summary>
    internal static ClinicalPatientData Client() => new()
    {
        AgeInMonths = 600,
        Gender = GenderId.Female,
        FittingRationaleId = "FVM.FittingRationale.NALNL2",
        MeasuredAudiograms = new Sideable<AudiogramSet>
        {
            Left = new AudiogramSet
            {
                ACAudiogram = new Audiogram { Frequencies = new double[] { 250, 500, 1000, 2000, 4000, 8000 }, Values = new double[] { 20, 25, 35, 50, 65, 70 } },
            },
        },
    };

    /// <summary>
    /// Each call returns a new selection, so callers can replace its key's Properties array or its
    /// Programs. Program 1's setup names NAL-NL2, the same rationale as the client.
    /// </summary>
    internal static Sideable<InstrumentSelectionData> LeftInstrument() => new()
    {
        Left = new InstrumentSelectionData
        {
            InstrumentKey = new HipcConfiguration
            {
                Properties = new PropertyBase[]
                {
                    new StringProperty { Name = "HIPC.FittingLevel", Value = "HIPC.FittingLevel.Level85" },
                    new StringProperty { Name = "HIPC.HearingDeviceType", Value = "HIPC.HearingDeviceType.HI" },
                    new StringProperty { Name = "HIPC.Earpiece", Value = "HIPC.Earpiece.Mould" },
                    new StringProperty { Name = "HIPC.Vent", Value = "HIPC.Vent.Vent1Point8mm" },
                    new StringProperty { Name = "HIPC.InternalInstrumentModel", Value = ProductModels.InternalInstrumentModel },
                    new VersionProperty { Name = "ReleasePackageVersion", Value = ProductModels.ReleasePackageVersion },
                },
            },
            Programs = new ProgramConfiguration
            {
                ProgramSetups = new[] { new ProgramSetup { ProgramId = ProgramId.P1, ProgramTemplate = "PTM.Template.General", RationaleName = "FVM.FittingRationale.NALNL2" } },
            },
        },
    };

    [Fact]
    public void GainsArePrescribedFromTheAudiogramWithTheClientsRationale()
    {
        using var provider = ExportComposition.Compose(
            services =>
            {
                services.AddProductModels(new Dictionary<string, object> { ["ASTHI.GainMPOInterfaceCenterFrequencies"] = Bands }, new Dictionary<string, string[]>());
            });

        var target = provider.GetRequiredService<IRationaleCalculator>().CalculatePlatformTarget(Client(), LeftInstrument(), StrictSide.Left, ProgramId.P1);

        Assert.Equal(Bands, target.Frequencies);
        // There is one gain row per input level. Row 0 is compared against row 3 as soft against
        // loud.
        Assert.Equal(4, target.Gain.Length);
        // More loss, more gain; louder speech, less gain (compression).
        Assert.True(target.Gain[1][4] > target.Gain[1][0]);
        // Band 3 (500 Hz): the soft row's gain must exceed the loud row's gain.
        Assert.True(target.Gain[0][3] > target.Gain[3][3]);
        // Band 2 (400 Hz): the kneepoint of row 3 must lie above that of row 0.
        Assert.True(target.KneePointLevels[3][2] > target.KneePointLevels[0][2]);
        Assert.Equal(Bands.Length, target.Mpo.Length);
    }
}
