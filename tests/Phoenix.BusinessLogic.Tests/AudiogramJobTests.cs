/*
 * Checks that the audiogram processing engine, composed through ExportComposition over product
 * models with no constants and no variants, validates an entered left audiogram and rates its
 * severity. The patient helper builds air- and bone-conduction audiograms on shared frequencies.
 * The test then reads back the validated audiogram and the overall severity.
 */
using Galmeria.Phoenix;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.AudiogramProcessingEngine;

using Microsoft.Extensions.DependencyInjection;
using Syrora.AudiologyService;
using Syrora.MpConfig;

namespace Phoenix.BusinessLogic.Tests;

public class AudiogramJobTests
{
    /// <summary>
    /// Product models are registered in the caller's step, which ExportComposition populates after
    /// the business logic, with empty constant and variant dictionaries.
    /// </summary>
    internal static DryIoc.IContainer ComposeAudiogramProcessing() =>
        ExportComposition.Compose(
            services =>
            {
                services.AddProductModels(new Dictionary<string, object>(), new Dictionary<string, string[]>());
            });

    /// <summary>
    /// Only the left side gets audiograms. The AC and BC arrays must have the same length as
    /// frequencies, because both use that array.
    /// </summary>
    private static ClinicalPatientData PatientWithLeftAudiogram(double[] frequencies, double[] ac, double[] bc)
    {
        return new ClinicalPatientData
        {
            AgeInMonths = 600,
            Gender = GenderId.Female,
            FittingRationaleId = "FVM.FittingRationale.NALNL2",
            MeasuredAudiograms = new Sideable<AudiogramSet>
            {
                Left = new AudiogramSet
                {
                    ACAudiogram = new Audiogram { Frequencies = frequencies, Values = ac },
                    BCAudiogram = new Audiogram { Frequencies = frequencies, Values = bc },
                }
            }
        };
    }

    [Fact]
    public void EnteredAudiogramIsValidatedAndRatedByTheComposedProcessingEngine()
    {
        using var provider = ComposeAudiogramProcessing();
        var engine = provider.GetRequiredService<IAudiogramProcessingEngineService>();
        var patient = PatientWithLeftAudiogram(
            new double[] { 250, 500, 1000, 2000, 4000, 8000, 12000 },
            new double[] { 40, 45, 55, 65, 75, 140, 60 },
            new double[] { 35, 40, 50, 60, 70, 70, 60 });

        var validated = engine.GetMeasuredValidatedAudiograms(patient, StrictSide.Left);
        var severity = engine.GetSeverity(patient);

        // The 12000 Hz point is missing from the validated frequencies, and the 140 dB AC value at
        // 8000 Hz comes back as 130.
        Assert.Equal(new double[] { 250, 500, 1000, 2000, 4000, 8000 }, validated.ACAudiogram.Frequencies);
        Assert.Equal(130, validated.ACAudiogram.Values[^1]);
        Assert.Equal(AudiogramSeverity.ModerateSevere, severity);
    }
}
