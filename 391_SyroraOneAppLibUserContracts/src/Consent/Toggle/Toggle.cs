using System.Reactive.Linq;

namespace Syrora.OneApp.Lib.User.Contracts.Consent.Toggle;

/// <summary>
/// A consent the user switches on or off in the app; granting and withdrawing run the consent's own flow.
/// </summary>
public interface IToggleConsent
{
    string Title { get; }

    string Description { get; }

    /// <summary>Where the toggle is offered.</summary>
    ToggleViabilities Viabilities { get; }

    /// <summary>Places the toggle in the list (see <see cref="ToggleConsentsOrderingIds"/>).</summary>
    Guid OrderingKey { get; }

    /// <summary>Whether the toggle can be switched now; always, unless the consent says otherwise.</summary>
    IObservable<bool> IsToggleEnabled => Observable.Return(true);

    Task<bool> IsFeatureSupported();

    /// <returns>Null while the state is not known.</returns>
    Task<bool?> IsGrantedAsync();

    Task StartGrantFlowAsync();

    Task StartWithdrawFlowAsync();
}

/// <summary>
/// The places a consent toggle is offered; a list shows the toggles having every flag it asks for.
/// </summary>
[Flags]
public enum ToggleViabilities
{
    None = 0,
    Settings = 1 << 0,
    OnboardingManagement = 1 << 1,
    Battery = 1 << 2,
    HfOnboardingOrJustListed = 1 << 3,
    MyHearingAid = 1 << 4,
    LoggedIn = 1 << 5,
    SignedIn = 1 << 6,
    IdentifiedInstrument = 1 << 7,
    InstalledUnit = 1 << 8,
    OnForeground = 1 << 9,
    Push = 1 << 10,
    ChangeOutsideApp = 1 << 11,
    Visible = 1 << 12,
    NotVisible = 1 << 13,
    Error = 1 << 14,
    Always = 1 << 15
}

/// <summary>
/// The keys that order the consent toggles; <see cref="DefaultConsentsOrder"/> is the order they are listed in.
/// </summary>
public static class ToggleConsentsOrderingIds
{
    public static readonly Guid AnonymousDataConsentOrderId = new("0f5f8b0e-4a57-4c1b-9a43-1c7d2b6f0a01");
    public static readonly Guid RemoteFittingConsentOrderId = new("0f5f8b0e-4a57-4c1b-9a43-1c7d2b6f0a02");
    public static readonly Guid MarketingConsentOrderId = new("0f5f8b0e-4a57-4c1b-9a43-1c7d2b6f0a03");
    public static readonly Guid NewsNotificationsConsentOrderId = new("0f5f8b0e-4a57-4c1b-9a43-1c7d2b6f0a04");
    public static readonly Guid WfuConsentOrderId = new("0f5f8b0e-4a57-4c1b-9a43-1c7d2b6f0a05");
    public static readonly Guid KeepAliveConsentOrderId = new("0f5f8b0e-4a57-4c1b-9a43-1c7d2b6f0a06");
    public static readonly Guid DoubleTapConsentOrderId = new("0f5f8b0e-4a57-4c1b-9a43-1c7d2b6f0a07");
    public static readonly Guid HIVolumePersistencyConsentOrderId = new("0f5f8b0e-4a57-4c1b-9a43-1c7d2b6f0a08");
    public static readonly Guid FiftyPercentBatteryNotificationConsentOrderId = new("0f5f8b0e-4a57-4c1b-9a43-1c7d2b6f0a09");
    public static readonly Guid ThirtyPercentBatteryNotificationConsentOrderId = new("0f5f8b0e-4a57-4c1b-9a43-1c7d2b6f0a0a");
    public static readonly Guid TwentyPercentBatteryNotificationConsentOrderId = new("0f5f8b0e-4a57-4c1b-9a43-1c7d2b6f0a0b");
    public static readonly Guid TenPercentBatteryNotificationConsentOrderId = new("0f5f8b0e-4a57-4c1b-9a43-1c7d2b6f0a0c");
    public static readonly Guid LowBatteryNotificationConsentOrderId = new("0f5f8b0e-4a57-4c1b-9a43-1c7d2b6f0a0d");
    public static readonly Guid HfConnectionReminderConsentOrderId = new("0f5f8b0e-4a57-4c1b-9a43-1c7d2b6f0a0e");
    public static readonly Guid HfGoalAchievedConsentOrderId = new("0f5f8b0e-4a57-4c1b-9a43-1c7d2b6f0a0f");
    public static readonly Guid HfProgressSummaryConsentOrderId = new("0f5f8b0e-4a57-4c1b-9a43-1c7d2b6f0a10");

    public static readonly Guid[] DefaultConsentsOrder =
    {
        AnonymousDataConsentOrderId,
        RemoteFittingConsentOrderId,
        MarketingConsentOrderId,
        NewsNotificationsConsentOrderId,
        WfuConsentOrderId,
        KeepAliveConsentOrderId,
        DoubleTapConsentOrderId,
        HIVolumePersistencyConsentOrderId,
        FiftyPercentBatteryNotificationConsentOrderId,
        ThirtyPercentBatteryNotificationConsentOrderId,
        TwentyPercentBatteryNotificationConsentOrderId,
        TenPercentBatteryNotificationConsentOrderId,
        LowBatteryNotificationConsentOrderId,
        HfConnectionReminderConsentOrderId,
        HfGoalAchievedConsentOrderId,
        HfProgressSummaryConsentOrderId
    };

    public static readonly Func<IToggleConsent, Guid> DefaultKeySelector = consent => consent.OrderingKey;
}
