/*
 * Personal consent definition that adds optional brand, country, first name, last name and
 * language values to the id and version held by the base. These values are set only through the
 * With methods. Each With method copies the current instance and overrides one or two values, so a
 * definition is built up by chaining calls and earlier instances stay unchanged.
 */
using Syrora.OneApp.Lib.User.Contracts.Consent;

namespace Syrora.OneApp.Lib.User.Consent;

internal sealed class PersonalConsentDefinition : ConsentDefinition, IPersonalConsentDefinition
{
    public PersonalConsentDefinition(Guid consentId, Version consentVersion) : base(consentId, consentVersion)
    {
    }

    /// <summary>
    /// Copies the id, the version and all five optional values, so each With method only has to set
    /// what it changes in its object initializer.
    /// </summary>
    private PersonalConsentDefinition(IPersonalConsentDefinition consentDefinition)
        : this(consentDefinition.ConsentId, consentDefinition.ConsentVersion)
    {
        Brand = consentDefinition.Brand;
        CountryCode = consentDefinition.CountryCode;
        FirstName = consentDefinition.FirstName;
        LastName = consentDefinition.LastName;
        LanguageCode = consentDefinition.LanguageCode;
    }

    public string? Brand { get; private set; }
    public string? CountryCode { get; private set; }
    public string? FirstName { get; private set; }
    public string? LastName { get; private set; }
    public string? LanguageCode { get; private set; }

    public IPersonalConsentDefinition WithUserName(string firstName, string lastName) =>
        new PersonalConsentDefinition(this) { FirstName = firstName, LastName = lastName };

    /// <summary>
    /// Example: calling WithLanguageCode("de") on a definition that has Brand set returns a new
    /// definition with that same Brand plus the language code, while the original still has no
    /// language code.
    /// </summary>
    public IPersonalConsentDefinition WithLanguageCode(string languageCode) =>
        new PersonalConsentDefinition(this) { LanguageCode = languageCode };

    public IPersonalConsentDefinition WithBrand(string brand) =>
        new PersonalConsentDefinition(this) { Brand = brand };

    public IPersonalConsentDefinition WithCountryCode(string countryCode) =>
        new PersonalConsentDefinition(this) { CountryCode = countryCode };
}
