/*
 * Serves as the base for personal events, which need a personal consent plus identity and throw if
 * the built context is anonymous. The With methods never change the current instance. Each one
 * copies it through the private copy constructor, which passes the source event as the consent
 * definition, and then overrides one or two fields.
 */
using System;
using Syrora.OneApp.Lib.InternalFramework;
using Syrora.OneApp.Lib.User.Contracts.Consent;
using Galmeria.DataDriven.Analytics.Base;

namespace Syrora.OneApp.Lib.LogPoints.Core.BaseEvents;

[Open]
[GodzillaDataDictionary(Comment = "Not used in current build of application. Creating an instance requires a consent and identity related to event", DataSensitivity = Sensitivity.Personal, Purpose = "Base class for all personal events", ValidFrom = "23H1")]
internal class PersonalDataEvent : OneAppBaseEvent, IPersonalConsentDefinition
{
    private readonly EventName _eventName;

    public PersonalDataEvent(EventName name, IPersonalConsentDefinition consentDefinition, string identity, string identityProvider)
       : base(name, consentDefinition, identity, identityProvider)
    {
        _eventName = name;
        // The parameter is a personal consent, so the base builds a personal context. The
        // exception is a null consent: it fails the type test, gets an anonymous context, and ends
        // in this throw.
        if (IsAnonymousEvent())
        {
            throw new InvalidOperationException("Event does not fulfill Godzilla anonymous event contract (filled consent key, identity and idProvider");
        }
    }

    /// <summary>
    /// The source event can serve as the consent because the class implements
    /// IPersonalConsentDefinition. This keeps the copy personal, and identity values are taken from
    /// the source's privacy context.
    /// </summary>
    private PersonalDataEvent(PersonalDataEvent personalDataEvent)
       : base(personalDataEvent._eventName, personalDataEvent, personalDataEvent.PrivacyContext.Identity, personalDataEvent.PrivacyContext.IdentityProvider)
    {
        _eventName = personalDataEvent._eventName;
        FirstName = personalDataEvent.FirstName;
        CountryCode = personalDataEvent.CountryCode;
        LastName = personalDataEvent.LastName;
        LanguageCode = personalDataEvent.LanguageCode;
        Brand = personalDataEvent.Brand;
    }

    public string? FirstName { get; private set; }

    public string? CountryCode { get; private set; }

    public string? LastName { get; private set; }

    public string? LanguageCode { get; private set; }

    public string? Brand { get; private set; }

    /// <summary>
    /// The object initializer runs after the copy constructor, so it overwrites only the named
    /// fields and leaves the source event unchanged.
    /// </summary>
    public IPersonalConsentDefinition WithUserName(string? firstName, string? lastName)
        => new PersonalDataEvent(this) { FirstName = firstName, LastName = lastName };

    public IPersonalConsentDefinition WithLanguageCode(string? languageCode)
        => new PersonalDataEvent(this) { LanguageCode = languageCode };

    public IPersonalConsentDefinition WithBrand(string brand)
        => new PersonalDataEvent(this) { Brand = brand };

    public IPersonalConsentDefinition WithCountryCode(string? countryCode)
        => new PersonalDataEvent(this) { CountryCode = countryCode };
}
