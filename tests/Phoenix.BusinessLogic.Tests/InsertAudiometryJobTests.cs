/*
 * Checks that, with NAL-NL2, a left air-conduction audiogram recorded with insert earphones gives
 * the same corrected values as one recorded with CrossPhones. The two patients are built
 * identically except for the transducer.
 */
using Galmeria.Phoenix;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.AudiogramProcessingEngine;
using Microsoft.Extensions.DependencyInjection;
using Syrora.AudiologyService;

namespace Phoenix.BusinessLogic.Tests;

public class InsertAudiometryJobTests
{
    [Fact]
    public void AudiogramMeasuredWithInsertEarphonesIsCorrectedAsTheInsertEarphoneAudiometry()
    {
        using var provider = AudiogramJobTests.ComposeAudiogramProcessing();
        var engine = provider.GetRequiredService<IAudiogramProcessingEngineService>();
        // A local factory varies only the audiometry transducer, so any difference in GetAC output
        // can come only from the transducer correction.
        ClinicalPatientData Patient(AudiometryTransducer transducer) => new()
        {
            AgeInMonths = 600,
            Gender = GenderId.Female,
            Audiometry = new Audiometry { AudiometryMethod = AudiometryMethod.Manual, AudiometryTransducer = transducer, AudiometryUnit = AudiometryUnit.dBHL },
            MeasuredAudiograms = new Sideable<AudiogramSet>
            {
                Left = new AudiogramSet { ACAudiogram = new Audiogram { Frequencies = new double[] { 500, 1000, 2000, 4000 }, Values = new double[] { 40, 45, 55, 65 } } },
            },
        };

        // Both GetAC calls pass the same null first argument, the same rationale and the same
        // side.
        var insert = engine.GetAC(null, Patient(AudiometryTransducer.Insert), "FVM.FittingRationale.NALNL2", StrictSide.Left);

        Assert.Equal(engine.GetAC(null, Patient(AudiometryTransducer.CrossPhones), "FVM.FittingRationale.NALNL2", StrictSide.Left).Values, insert.Values);
    }
}
