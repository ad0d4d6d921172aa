/*
 * Holds a patient's clinical fitting data as an ordered data contract, much of it in Sideable
 * containers with a left and a right entry, and builds a copy of it through Copy. Copy first
 * assigns a few properties directly, then rebuilds each array or per-side container only when the
 * source has one, calling each element's Copy instead of reusing the container. Every reference
 * property starts as null, so any property left null in the source stays null in the result.
 */
#nullable enable
using System;
using System.Linq;
using System.Runtime.Serialization;

using Galmeria.Phoenix.DataDictionary;

namespace Galmeria.Phoenix.BusinessLogic;

[DataContract, SessionDataContract]
[DataDictionary(DataSensitivity = Sensitivity.Regular, Type = "Data", Service = "Godzilla")]
public class ClinicalPatient
{
    /// <summary>
    /// The DataMember Order values set the sequence in which DataContractSerializer writes these
    /// members, from 10 upward in steps of 10.
    /// </summary>
    [DataMember(Order = 10), DataDictionary(ValidFrom = "20.2")]
    public int AgeInMonths { get; set; }

    [DataMember(Order = 20), DataDictionary(ValidFrom = "20.2")]
    public Audiometry Audiometry { get; set; } = null!;

    [DataMember(Order = 30), DataDictionary(ValidFrom = "20.2")]
    public Sideable<ClientExperience> Experience { get; set; } = null!;

    [DataMember(Order = 40), DataDictionary(ValidFrom = "20.2")]
    public string FittingRationaleId { get; set; } = null!;

    [DataMember(Order = 50), DataDictionary(ValidFrom = "20.2")]
    public GenderId Gender { get; set; }

    [DataMember(Order = 60), DataDictionary(ValidFrom = "20.2")]
    public LanguageCategoryId LanguageCategory { get; set; } = null!;

    [DataMember(Order = 70), DataDictionary(ValidFrom = "20.2")]
    public Sideable<AudiogramSet> MeasuredAudiograms { get; set; } = null!;

    [DataMember(Order = 80), DataDictionary(ValidFrom = "20.2")]
    public PersonalizationRule[] PersonalizationRules { get; set; } = null!;

    [DataMember(Order = 90), DataDictionary(ValidFrom = "20.2")]
    public Sideable<RealEarData> RealEarData { get; set; } = null!;

    [DataMember(Order = 100), DataDictionary(ValidFrom = "20.2",
    Comment = "This piece of data is anonymized before sending, i.e. deleted from sent data",
    DataSensitivity = Sensitivity.Low)]
    public Sideable<AutoFitPrintData> AutoFitPrintData { get; set; } = null!;

    [DataMember(Order = 110), DataDictionary(ValidFrom = "20.2")]
    public string? LanguageCode { get; set; } = null!;

    [DataMember(Order = 120), DataDictionary(ValidFrom = "22.1",
        Comment = "Removed SpectrumWithUnit property")]
    public Spectrum ABRCorrections { get; set; } = null!;

    [DataMember(Order = 130), DataDictionary(ValidFrom = "20.2")]
    public InSituAudiometryData InSituAudiometry { get; set; } = null!;

    [DataMember(Order = 140), DataDictionary(ValidFrom = "20.2",
        Comment = "This piece of data is anonymized before sending, i.e. deleted from sent data",
        DataSensitivity = Sensitivity.Low)]
    public VerifitPrintData VerifitPrintData { get; set; } = null!;

    [DataMember(Order = 150), DataDictionary(ValidFrom = "20.2")]
    public Sideable<bool> HasSSD { get; set; } = null!;

    [DataMember(Order = 160), DataDictionary(ValidFrom = "20.2",
        Comment = "This piece of data is anonymized before sending, i.e. deleted from sent data",
        DataSensitivity = Sensitivity.Low)]
    public Sideable<SpeechmappingPrintData> SpeechmappingPrintData { get; set; } = null!;

    [DataMember(Order = 170), DataDictionary(ValidFrom = "20.2")]
    public bool PersonalizationProfileUpdated { get; set; } = false;

    [DataMember(Order = 180), DataDictionary(ValidFrom = "21.2")]
    public Sideable<bool> IsBCAudiogramExcluded { get; set; } = null!;

    [DataMember(Order = 190), DataDictionary(ValidFrom = "24.1")]
    public AudibleContrastThresholdData AudibleContrastThreshold { get; set; } = null!;

    [DataMember(Order = 200), DataDictionary(ValidFrom = "23.2")]
    public PersonalizationMethod SelectedPersonalizationMethod { set; get; }

    [DataMember(Order = 210), DataDictionary(ValidFrom = "23.2")]
    public ClientConsentBase[] ClientConsents { get; set; } = null!;

    public ClinicalPatient Copy()
    {
        // LanguageCategory is assigned by reference, so the source and the copy share that object.
        // IsBCAudiogramExcluded is also set here, but it is replaced further down with a new
        // Sideable whenever it is non-null.
        var result = new ClinicalPatient {
            AgeInMonths = AgeInMonths,
            Gender = Gender,
            LanguageCategory = LanguageCategory,
            PersonalizationProfileUpdated = PersonalizationProfileUpdated,
            IsBCAudiogramExcluded = IsBCAudiogramExcluded,
            SelectedPersonalizationMethod = SelectedPersonalizationMethod
        };

        // A null, empty or whitespace-only id or language code is not carried over and leaves the
        // copy's property null; for example, a source FittingRationaleId of " " becomes null in
        // the copy.
        if (!string.IsNullOrWhiteSpace(FittingRationaleId))
            result.FittingRationaleId = FittingRationaleId;
        if (!string.IsNullOrWhiteSpace(LanguageCode))
            result.LanguageCode = LanguageCode;

        // Each per-side container is rebuilt in the same way. A new Sideable is created, and for
        // every side that StrictSides yields, the value on that side is copied with its own Copy
        // and assigned to the same side. The print data and measured audiogram blocks below repeat
        // this pattern.
        if (RealEarData is not null) {
            result.RealEarData = new Sideable<RealEarData>();
            foreach (var side in RealEarData.StrictSides())
                result.RealEarData.Assign(side, RealEarData.Value(side).Copy());
        }

        if (AutoFitPrintData is not null) {
            result.AutoFitPrintData = new Sideable<AutoFitPrintData>();
            foreach (var side in AutoFitPrintData.StrictSides())
                result.AutoFitPrintData.Assign(side, AutoFitPrintData.Value(side).Copy());
        }

        if (SpeechmappingPrintData is not null) {
            result.SpeechmappingPrintData = new Sideable<SpeechmappingPrintData>();
            foreach (var side in SpeechmappingPrintData.StrictSides())
                result.SpeechmappingPrintData.Assign(side, SpeechmappingPrintData.Value(side).Copy());
        }

        if (MeasuredAudiograms is not null) {
            result.MeasuredAudiograms = new Sideable<AudiogramSet>();

            foreach (var side in MeasuredAudiograms.StrictSides())
                result.MeasuredAudiograms.Assign(side, MeasuredAudiograms.Value(side).Copy());
        }

        if (Audiometry is not null) {
            result.Audiometry = Audiometry.Copy();
        }

        // Experience gets a new Sideable, but its Left and Right values are assigned directly,
        // without the Copy call used for the containers above.
        if (Experience is not null) {
            result.Experience =
                new Sideable<ClientExperience> { Left = Experience.Left, Right = Experience.Right };
        }

        // The rules array keeps its length and index positions, and null entries stay null: a
        // source of [r1, null, r3] yields [r1.Copy(), null, r3.Copy()].
        if (PersonalizationRules is not null) {
            result.PersonalizationRules = new PersonalizationRule[PersonalizationRules.Length];
            for (int i = 0; i < PersonalizationRules.Length; i++) {
                result.PersonalizationRules[i] =
                    (PersonalizationRules[i] is not null) ? PersonalizationRules[i].Copy() : null!;
            }
        }

        // Boolean side values need no Copy, so only the container is new. This replaces the
        // IsBCAudiogramExcluded reference taken in the initializer; when the source value is null,
        // the copy keeps that null.
        if (HasSSD is not null)
            result.HasSSD = new Sideable<bool> { Left = HasSSD.Left, Right = HasSSD.Right };
        if(IsBCAudiogramExcluded is not null)
            result.IsBCAudiogramExcluded = new Sideable<bool> { Left = IsBCAudiogramExcluded.Left, Right = IsBCAudiogramExcluded.Right };
        // An empty consents array is not copied, so the result's ClientConsents stays null rather
        // than empty. Each consent's Copy returns object, so its result is cast back to
        // ClientConsentBase.
        if (ClientConsents is not null && ClientConsents.Any())
            result.ClientConsents = ClientConsents.Select(consent => (ClientConsentBase)consent.Copy()).ToArray();

        // These four single-object properties are copied through their own Copy when present and
        // stay null otherwise. The ?. form and the explicit conditional give the same result.
        result.ABRCorrections = ABRCorrections is not null ? ABRCorrections.Copy() : null!;
        result.InSituAudiometry = InSituAudiometry?.Copy()!;
        result.VerifitPrintData = VerifitPrintData?.Copy()!;
        result.AudibleContrastThreshold = AudibleContrastThreshold?.Copy()!;

        return result;
    }
}
