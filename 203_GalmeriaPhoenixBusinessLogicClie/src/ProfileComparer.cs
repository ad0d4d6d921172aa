using System;
using System.Linq;
using System.Xml.Linq;
using Galmeria.Phoenix.Configuration.ComponentConfiguration;

namespace Galmeria.Phoenix.BusinessLogic.ClientEngine;

/// <summary>
/// What changed between a client's previous and new basic personal profile; the represcription
/// rules read it. The two flags set by the engine afterwards (rationale change due to age,
/// personalization rule change) start false.
/// </summary>
public class ProfileComparer
{
    private const string JapaneseIsoGroup = "ja";

    public ProfileComparer(BasicPersonalProfile previous, BasicPersonalProfile current, IQueryComponentConfiguration componentConfiguration)
    {
        OriginalAgeInMonths = previous.AgeInMonths;
        OriginalGender = previous.Gender;
        WasChild = Helper.IsChild(previous.AgeInMonths);

        AgeChange = previous.AgeInMonths != current.AgeInMonths;
        AdultToChildAgeChange = !WasChild && Helper.IsChild(current.AgeInMonths);
        GenderChange = previous.Gender != current.Gender;
        ExperienceChange = new Sideable<bool>
        {
            Left = !SameExperience(previous.Experience, current.Experience, StrictSide.Left),
            Right = !SameExperience(previous.Experience, current.Experience, StrictSide.Right)
        };
        ExperienceChangedAnySide = ExperienceChange.Left || ExperienceChange.Right;
        PatientRationaleChanged = !string.Equals(previous.FittingRationale, current.FittingRationale, StringComparison.Ordinal);
        LanguageTonalityChanged = previous.LanguageCategory != current.LanguageCategory;

        var previousGroup = IsoGroup(previous.LanguageCode, componentConfiguration);
        var currentGroup = IsoGroup(current.LanguageCode, componentConfiguration);
        LanguageIsoGroupChanged = !string.Equals(previousGroup, currentGroup, StringComparison.OrdinalIgnoreCase);
        ProfilesAreEqual = !AgeChange && !GenderChange && !ExperienceChangedAnySide && !PatientRationaleChanged && !LanguageTonalityChanged
            && string.Equals(previous.LanguageCode, current.LanguageCode, StringComparison.Ordinal);
        LanguageChangedToOrFromJapanese = LanguageIsoGroupChanged
            && (string.Equals(previousGroup, JapaneseIsoGroup, StringComparison.OrdinalIgnoreCase)
                || string.Equals(currentGroup, JapaneseIsoGroup, StringComparison.OrdinalIgnoreCase));
    }

    public int OriginalAgeInMonths { get; }

    public GenderId OriginalGender { get; }

    public bool WasChild { get; }

    public bool AgeChange { get; }

    public bool AdultToChildAgeChange { get; }

    public bool GenderChange { get; }

    /// <summary>Per side: the experience differs.</summary>
    public Sideable<bool> ExperienceChange { get; }

    /// <summary>The experience differs on at least one side.</summary>
    public bool ExperienceChangedAnySide { get; }

    public bool PatientRationaleChanged { get; set; }

    /// <summary>Age, gender, experience, language and rationale are all the same.</summary>
    public bool ProfilesAreEqual { get; }

    public bool LanguageTonalityChanged { get; }

    public bool LanguageIsoGroupChanged { get; }

    public bool LanguageChangedToOrFromJapanese { get; }

    public bool P1RationaleChangedDueToAgeChange { get; set; }

    public bool PersonalizationRuleChanged { get; set; }

    private static bool SameExperience(Sideable<ClientExperience> previous, Sideable<ClientExperience> current, StrictSide side)
    {
        return Equals(previous?.Value(side), current?.Value(side));
    }

    /// <summary>
    /// The ISO language group (the part before the region) of a language code; the configured
    /// languages map internal names to ISO codes.
    /// </summary>
    private static string IsoGroup(string languageCode, IQueryComponentConfiguration componentConfiguration)
    {
        if (string.IsNullOrEmpty(languageCode))
        {
            return string.Empty;
        }

        var isoCode = componentConfiguration?.GetConfigurationDocument("Shared", "LanguageConfiguration")?
            .Descendants("Languages").Descendants("Language")
            .FirstOrDefault(language => string.Equals((string)language.Attribute("InternalName"), languageCode, StringComparison.OrdinalIgnoreCase))?
            .Attribute("IsoCode")?.Value ?? languageCode;
        return isoCode.Split('-', '_')[0];
    }
}
