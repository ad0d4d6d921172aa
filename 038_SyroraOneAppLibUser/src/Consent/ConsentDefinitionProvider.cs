/*
 * Builds fourteen consent definitions, each from a configured ID and version pair, and hands them
 * out through typed properties. Every definition sits in a Lazy created by the constructor, so its
 * configuration values are read only when its property is first used, and later reads return that
 * same instance. The definitions fall into three kinds: anonymous, personal and local-setting.
 * GetConsentName works the other way, turning a definition back into its property name by
 * comparing consent IDs. It checks only five of the definitions, and reading them builds those
 * five lazies.
 */
using System;
using System.Threading;
using Syrora.OneApp.Lib.User.Contracts.Consent;
using Syrora.OneApp.Lib.Configuration.Contracts.Configuration;
using JetBrains.Annotations;

namespace Syrora.OneApp.Lib.User.Consent
{
    /// <summary>
    /// The only state is the fourteen lazy fields. The configuration is never stored in a field;
    /// each factory lambda captures it instead.
    /// </summary>
    internal sealed class ConsentDefinitionProvider : IConsentDefinitionProvider
    {
        /// <summary>
        /// The fields hold concrete definition types, while the matching properties expose only the
        /// interfaces. The three fields here back the anonymous definitions.
        /// </summary>
        private readonly Lazy<AnonymousConsentDefinition> _anonymousDataConsent;
        private readonly Lazy<AnonymousConsentDefinition> _newsNotificationsConsent;
        private readonly Lazy<AnonymousConsentDefinition> _wfuConsent;
        /// <summary>
        /// These two fields back the personal definitions, which are exposed as
        /// IPersonalConsentDefinition.
        /// </summary>
        private readonly Lazy<PersonalConsentDefinition> _remoteFittingConsent;
        private readonly Lazy<PersonalConsentDefinition> _marketingConsent;
        /// <summary>
        /// The nine fields from here down back local-setting definitions, which are exposed as
        /// ILocalSettingConsentDefinition.
        /// </summary>
        private readonly Lazy<LocalSettingConsentDefinition> _fiftyPercentBatteryNotificationConsent;
        private readonly Lazy<LocalSettingConsentDefinition> _thirtyPercentBatteryNotificationConsent;
        private readonly Lazy<LocalSettingConsentDefinition> _twentyPercentBatteryNotificationConsent;
        private readonly Lazy<LocalSettingConsentDefinition> _tenPercentBatteryNotificationConsent;
        private readonly Lazy<LocalSettingConsentDefinition> _lowBatteryNotificationConsent;
        private readonly Lazy<LocalSettingConsentDefinition> _hfConnectionReminderNotificationConsent;
        private readonly Lazy<LocalSettingConsentDefinition> _hfGoalAchievedNotificationConsent;
        private readonly Lazy<LocalSettingConsentDefinition> _hfProgressSummaryNotificationConsent;
        private readonly Lazy<LocalSettingConsentDefinition> _redirectToTroubleshootingConsent;

        /// <summary>
        /// Construction reads no configuration value. A missing or failing configuration entry
        /// therefore shows up on the first read of the property that uses it, not here.
        /// </summary>
        public ConsentDefinitionProvider([NotNull] IAppConfiguration appConfiguration)
        {
            // PublicationOnly lets several threads run the factory at the same time on first
            // access. The first value to finish is published and the others are thrown away, so
            // every caller still ends up with one shared instance. An exception from the factory
            // is not cached, so the next access runs the factory again.
            _anonymousDataConsent = new Lazy<AnonymousConsentDefinition>(() => new AnonymousConsentDefinition(
                appConfiguration.ConsentDefinitionIdAnonymousData,
                appConfiguration.ConsentDefinitionVersionAnonymousData), LazyThreadSafetyMode.PublicationOnly);
            _newsNotificationsConsent = new Lazy<AnonymousConsentDefinition>(() => new AnonymousConsentDefinition(
                appConfiguration.ConsentDefinitionIdNewsNotifications,
                appConfiguration.ConsentDefinitionVersionNewsNotifications), LazyThreadSafetyMode.PublicationOnly);
            _wfuConsent = new Lazy<AnonymousConsentDefinition>(() => new AnonymousConsentDefinition(
                appConfiguration.ConsentDefinitionIdWfu,
                appConfiguration.ConsentDefinitionVersionWfu), LazyThreadSafetyMode.PublicationOnly);
            _remoteFittingConsent = new Lazy<PersonalConsentDefinition>(() => new PersonalConsentDefinition(
                appConfiguration.ConsentDefinitionIdRemoteFitting,
                appConfiguration.ConsentDefinitionVersionRemoteFitting), LazyThreadSafetyMode.PublicationOnly);
            _marketingConsent = new Lazy<PersonalConsentDefinition>(() => new PersonalConsentDefinition(
                appConfiguration.ConsentDefinitionIdMarketing,
                appConfiguration.ConsentDefinitionVersionMarketing), LazyThreadSafetyMode.PublicationOnly);
            // From here on each factory builds a LocalSettingConsentDefinition, keeping the same
            // order of arguments as above: the configured ID value first, then its version.
            _fiftyPercentBatteryNotificationConsent = new Lazy<LocalSettingConsentDefinition>(() =>
                new LocalSettingConsentDefinition(
                    appConfiguration.ConsentDefinitionFiftyPercentBatteryNotification,
                    appConfiguration.ConsentDefinitionVersionFiftyPercentBatteryNotification), LazyThreadSafetyMode.PublicationOnly);

            _thirtyPercentBatteryNotificationConsent = new Lazy<LocalSettingConsentDefinition>(() =>
                new LocalSettingConsentDefinition(
                    appConfiguration.ConsentDefinitionThirtyPercentBatteryNotification,
                    appConfiguration.ConsentDefinitionVersionThirtyPercentBatteryNotification), LazyThreadSafetyMode.PublicationOnly);

            _twentyPercentBatteryNotificationConsent = new Lazy<LocalSettingConsentDefinition>(() =>
                new LocalSettingConsentDefinition(
                    appConfiguration.ConsentDefinitionTwentyPercentBatteryNotification,
                    appConfiguration.ConsentDefinitionVersionTwentyPercentBatteryNotification), LazyThreadSafetyMode.PublicationOnly);

            _tenPercentBatteryNotificationConsent = new Lazy<LocalSettingConsentDefinition>(() =>
                new LocalSettingConsentDefinition(
                    appConfiguration.ConsentDefinitionTenPercentBatteryNotification,
                    appConfiguration.ConsentDefinitionVersionTenPercentBatteryNotification), LazyThreadSafetyMode.PublicationOnly);

            _lowBatteryNotificationConsent = new Lazy<LocalSettingConsentDefinition>(() =>
                new LocalSettingConsentDefinition(
                    appConfiguration.ConsentDefinitionLowBatteryNotification,
                    appConfiguration.ConsentDefinitionVersionLowBatteryNotification), LazyThreadSafetyMode.PublicationOnly);
            _hfConnectionReminderNotificationConsent = new Lazy<LocalSettingConsentDefinition>(() =>
                new LocalSettingConsentDefinition(
                    appConfiguration.ConsentDefinitionHfConnectionReminderNotification,
                    appConfiguration.ConsentDefinitionVersionHfConnectionReminderNotification), LazyThreadSafetyMode.PublicationOnly);
            _hfGoalAchievedNotificationConsent = new Lazy<LocalSettingConsentDefinition>(() =>
                new LocalSettingConsentDefinition(
                    appConfiguration.ConsentDefinitionHfGoalAchievedNotification,
                    appConfiguration.ConsentDefinitionVersionHfGoalAchievedNotification), LazyThreadSafetyMode.PublicationOnly);
            _hfProgressSummaryNotificationConsent = new Lazy<LocalSettingConsentDefinition>(() =>
                new LocalSettingConsentDefinition(
                    appConfiguration.ConsentDefinitionHfProgressSummaryNotification,
                    appConfiguration.ConsentDefinitionVersionHfProgressSummaryNotification), LazyThreadSafetyMode.PublicationOnly);
            _redirectToTroubleshootingConsent = new Lazy<LocalSettingConsentDefinition>(() =>
                new LocalSettingConsentDefinition(
                    appConfiguration.ConsentDefinitionRedirectToTroubleshootingConsent,
                    appConfiguration.ConsentDefinitionVersionRedirectToTroubleshootingContent), LazyThreadSafetyMode.PublicationOnly);
        }

        /// <summary>
        /// The first read runs the factory; every later read returns the stored instance. Callers
        /// can therefore compare definitions by reference as well as by ID.
        /// </summary>
        public IAnonymousConsentDefinition AnonymousDataConsent => _anonymousDataConsent.Value;
        public IAnonymousConsentDefinition NewsNotificationsConsent => _newsNotificationsConsent.Value;
        public IAnonymousConsentDefinition WfuConsent => _wfuConsent.Value;
        public IPersonalConsentDefinition RemoteFittingConsent => _remoteFittingConsent.Value;
        public IPersonalConsentDefinition MarketingConsent => _marketingConsent.Value;
        /// <summary>
        /// The local-setting properties work in the same way but are not known to GetConsentName,
        /// so they cannot be turned back into a name.
        /// </summary>
        public ILocalSettingConsentDefinition FiftyPercentBatteryNotificationConsent => _fiftyPercentBatteryNotificationConsent.Value;
        public ILocalSettingConsentDefinition ThirtyPercentBatteryNotificationConsent => _thirtyPercentBatteryNotificationConsent.Value;
        public ILocalSettingConsentDefinition TwentyPercentBatteryNotificationConsent => _twentyPercentBatteryNotificationConsent.Value;
        public ILocalSettingConsentDefinition TenPercentBatteryNotificationConsent => _tenPercentBatteryNotificationConsent.Value;
        public ILocalSettingConsentDefinition LowBatteryNotificationConsent => _lowBatteryNotificationConsent.Value;
        public ILocalSettingConsentDefinition HfConnectionReminderNotificationConsent => _hfConnectionReminderNotificationConsent.Value;
        public ILocalSettingConsentDefinition HfGoalAchievedNotificationConsent => _hfGoalAchievedNotificationConsent.Value;
        public ILocalSettingConsentDefinition HfProgressSummaryNotificationConsent => _hfProgressSummaryNotificationConsent.Value;
        public ILocalSettingConsentDefinition RedirectToTroubleshootingConsent => _redirectToTroubleshootingConsent.Value;

        /// <summary>
        /// Matching uses ConsentId only and tries the guards in the order written, so the first
        /// definition with an equal ID wins. Only the three anonymous definitions and the two
        /// personal ones are checked; a local-setting definition or any other ID ends in
        /// ArgumentOutOfRangeException. For example, the object returned by MarketingConsent gives
        /// "MarketingConsent", while the one from LowBatteryNotificationConsent throws. The switch
        /// subject is never matched against a value; only the when guards decide. Because each
        /// guard reads a property, the first call builds any of the five definitions that were not
        /// built yet.
        /// </summary>
        public string GetConsentName(IConsentDefinition consentDefinition) =>
            consentDefinition?.ConsentId switch
            {
                _ when consentDefinition?.ConsentId == AnonymousDataConsent.ConsentId => nameof(AnonymousDataConsent),
                _ when consentDefinition?.ConsentId == NewsNotificationsConsent.ConsentId => nameof(NewsNotificationsConsent),
                _ when consentDefinition?.ConsentId == WfuConsent.ConsentId => nameof(WfuConsent),
                _ when consentDefinition?.ConsentId == RemoteFittingConsent.ConsentId => nameof(RemoteFittingConsent),
                _ when consentDefinition?.ConsentId == MarketingConsent.ConsentId => nameof(MarketingConsent),
                _ => throw new ArgumentOutOfRangeException(nameof(consentDefinition))
            };
    }
}
