/*
 * Exposes a fixed set of notification tokens. Each is a random Guid created when the provider is
 * constructed, so the values stay stable for that instance but differ from one instance or run to
 * the next. They can be compared within a running application, but a token saved to disk will not
 * match a later run. Callers tell notification kinds apart by comparing these values, so every new
 * kind needs its own property here.
 */
namespace Galmeria.Phoenix.CommonUI.NotificationCenter
{
    using System;
    using Galmeria.Phoenix.Composition;

    [Export(typeof(INotificationTokensProvider), IsSingleton = true)]
    public class NotificationTokensProvider : INotificationTokensProvider
    {
        [ImportingConstructor]
        public NotificationTokensProvider()
        {
        }

        public Guid HighPowerToken { get; } = Guid.NewGuid();

        public Guid ChildSafetyToken { get; } = Guid.NewGuid();

        public Guid EarmouldToken { get; } = Guid.NewGuid();

        public Guid AudiogramToken { get; } = Guid.NewGuid();

        public Guid TechnicalSettingsLeftInHIToken { get; } = Guid.NewGuid();

        public Guid TinnitusAgeWarning { get; } = Guid.NewGuid();

        public Guid ShapingLevelChangedOnValidationToken { get; } = Guid.NewGuid();

        public Guid TrialPeriodEndsToken { get; } = Guid.NewGuid();

        public Guid TrialPeriodEndedToken { get; } = Guid.NewGuid();

        public Guid DemoManagerRemoteSetting { get; } = Guid.NewGuid();

        public Guid DemoFlexWizardNoInternetToken { get; } = Guid.NewGuid();

        public Guid DemoFlexWizardServerErrorToken { get; } = Guid.NewGuid();

        public Guid DemoFlexWizardBatteryTooLowForUpdateToken { get; } = Guid.NewGuid();

        public Guid PricePointChangeNoInternetToken { get; } = Guid.NewGuid();

        public Guid PricePointChangeServerErrorToken { get; } = Guid.NewGuid();

        public Guid PricePointChangeNoConnectionToken { get; } = Guid.NewGuid();

        public Guid PricePointChangeMissingInstrumentToken { get; } = Guid.NewGuid();

        public Guid DemoFlexUserCountReachedToken { get; } = Guid.NewGuid();
    }
}
