namespace Syrora.OneApp.Lib.User.Contracts.Consent;

/// <summary>
/// The state of a consent as stored or as the consent service reports it.
/// </summary>
public enum ConsentStatus
{
    Unknown,
    Undefined,
    Empty,
    Granted,
    Agreed = Granted,
    Accepted = Granted,
    Rejected,
    Withdrawn,
    Invalid,
    NotShowed,
    Outdated
}

/// <summary>A consent: which one, in which version.</summary>
public interface IConsentDefinition
{
    Guid ConsentId { get; }

    Version ConsentVersion { get; }
}

/// <summary>A consent given to the consent service under the user's name.</summary>
public interface IPersonalConsentDefinition : IConsentDefinition
{
    string FirstName { get; }

    string LastName { get; }

    string LanguageCode { get; }

    string Brand { get; }

    string CountryCode { get; }

    IPersonalConsentDefinition WithUserName(string firstName, string lastName);

    IPersonalConsentDefinition WithLanguageCode(string languageCode);

    IPersonalConsentDefinition WithBrand(string brand);

    IPersonalConsentDefinition WithCountryCode(string countryCode);
}

/// <summary>A consent kept on the phone without the user's identity.</summary>
public interface IAnonymousConsentDefinition : IConsentDefinition
{
}

/// <summary>A consent that is only a local setting of the app.</summary>
public interface ILocalSettingConsentDefinition : IConsentDefinition
{
}

/// <summary>Grants, withdraws, rejects and reads consents.</summary>
public interface IConsentStorage
{
    Task<ConsentStatus> IsGrantedAsync(IConsentDefinition consent);

    Task<ConsentStatus> GrantAsync(IConsentDefinition consent);

    Task<ConsentStatus> WithdrawAsync(IConsentDefinition consent);

    Task<ConsentStatus> RejectAsync(IConsentDefinition consent);
}

/// <summary>The app's consents.</summary>
public interface IConsentDefinitionProvider
{
    IAnonymousConsentDefinition AnonymousDataConsent { get; }

    IAnonymousConsentDefinition NewsNotificationsConsent { get; }

    IAnonymousConsentDefinition WfuConsent { get; }

    IPersonalConsentDefinition RemoteFittingConsent { get; }

    IPersonalConsentDefinition MarketingConsent { get; }

    ILocalSettingConsentDefinition FiftyPercentBatteryNotificationConsent { get; }

    ILocalSettingConsentDefinition ThirtyPercentBatteryNotificationConsent { get; }

    ILocalSettingConsentDefinition TwentyPercentBatteryNotificationConsent { get; }

    ILocalSettingConsentDefinition TenPercentBatteryNotificationConsent { get; }

    ILocalSettingConsentDefinition LowBatteryNotificationConsent { get; }

    ILocalSettingConsentDefinition HfConnectionReminderNotificationConsent { get; }

    ILocalSettingConsentDefinition HfGoalAchievedNotificationConsent { get; }

    ILocalSettingConsentDefinition HfProgressSummaryNotificationConsent { get; }

    ILocalSettingConsentDefinition RedirectToTroubleshootingConsent { get; }

    string GetConsentName(IConsentDefinition consentDefinition);
}
