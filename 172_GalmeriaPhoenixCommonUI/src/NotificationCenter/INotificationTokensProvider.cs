namespace Galmeria.Phoenix.CommonUI.NotificationCenter;

/// <summary>
/// Notifications common to the application make use of vm separation pattern:
/// The back-end code raises a notification with message, and a unique Guid token;
/// then the UI code displays a token-specific UI button and interprets a token-specifc user action.
///
/// This interface provides predefined unique tokens - so that the both producer and
/// consumer(s) of notifications use the same toklens.
/// </summary>
public interface INotificationTokensProvider
{
    /// <summary>
    /// Producer and consumer must read the same property for a notification, since the Guid is the
    /// only link between the raised message and the button shown for it.
    /// </summary>
    Guid HighPowerToken { get; }
    Guid ChildSafetyToken { get; }
    Guid EarmouldToken { get; }
    Guid AudiogramToken { get; }
    Guid TechnicalSettingsLeftInHIToken { get; }
    Guid TinnitusAgeWarning { get; }
    Guid ShapingLevelChangedOnValidationToken { get; }
    Guid TrialPeriodEndsToken { get; }
    Guid TrialPeriodEndedToken { get; }
    /// <summary>
    /// Some members lack the Token suffix but are Guid tokens all the same.
    /// </summary>
    Guid DemoManagerRemoteSetting { get; }
    Guid DemoFlexWizardNoInternetToken { get; }
    Guid DemoFlexWizardServerErrorToken { get; }
    Guid DemoFlexWizardBatteryTooLowForUpdateToken { get; }
    Guid PricePointChangeNoInternetToken { get; }
    Guid PricePointChangeServerErrorToken { get; }
    Guid PricePointChangeNoConnectionToken { get; }
    Guid PricePointChangeMissingInstrumentToken { get; }
    Guid DemoFlexUserCountReachedToken { get; }
}
