/*
 * Issues spoken notification commands to a hearing device side as MfD service manager calls on a
 * medium connection. Getters read named entries from the result's Output, while setters and the
 * demo send a parameter dictionary and report only whether a non-null result came back. A null
 * result counts as failure, so getters return null and the other calls return false.
 * IsSpokenNotificationAvailable is decided locally from the instrument generation and a feature
 * toggle, with no device call.
 */
namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade
{
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using Syrora.MpHal.MfDServiceManager;
    using Galmeria.Phoenix.ApplicationService.LoggingService;
    using Galmeria.Phoenix.BusinessLogic.SessionStorage;
    using Galmeria.Phoenix.Composition;
    using Galmeria.Phoenix.Configuration.FeatureToggles;

    /// <summary>
    /// Provides services for SpokenNotification
    /// </summary>
    [Export(typeof(ISpokenNotificationUtlService), IsSingleton = true)]
    public class SpokenNotificationUtlService : ISpokenNotificationUtlService, ILoggable
    {
        private readonly IPhoenixMfDServiceManager mfDServiceManager;
        /// <summary>
        /// Lazy, and because the &amp;&amp; in IsSpokenNotificationAvailable short-circuits, the
        /// toggle configuration is only resolved the first time a generation of 7.2 or higher is
        /// checked.
        /// </summary>
        private readonly Lazy<IQueryFeatureTogglesConfiguration> featureToggles;
        /// <summary>
        /// The callback instance registered as "SpokenNotificationCallbacks"; it is passed with
        /// every service call.
        /// </summary>
        private readonly IMfDServiceCallbacks serviceCallbacks;

        /// <inheritdoc cref="ILoggable.Logging"/>
        public ILogging Logging { get; }

        [ImportingConstructor]
        public SpokenNotificationUtlService(IPhoenixMfDServiceManager mfDServiceManager,
            Lazy<IQueryFeatureTogglesConfiguration> featureToggles,
            [Instance("SpokenNotificationCallbacks")] IMfDServiceCallbacks serviceCallbacks,
            ILogging<ISpokenNotificationUtlService> logging)
        {
            this.mfDServiceManager = mfDServiceManager;
            this.featureToggles = featureToggles;
            this.serviceCallbacks = serviceCallbacks;
            this.Logging = logging;
        }

        /// <inheritdoc cref="ISpokenNotificationUtlService.GetSelectedLanguageAsync"/>
        public async Task<string> GetSelectedLanguageAsync(MediumConnectionSession mediumConnection, StrictSide side)
        {
            // The language is read with no parameters; only the method name and side select what
            // is returned.
            var result = await this.mfDServiceManager.ExecuteMethodAsync(MfDServiceFeatureContext.SpokenNotifications,
                    SpokenNotificationUTLServiceConstants.GetLanguageSelection, mediumConnection, side, this.serviceCallbacks).ConfigureAwait(false);

            if (result == null)
            {
                return null;
            }

            // The entry is converted with ToString, so whatever type the service stores comes back
            // as its string form.
            return result.Output[SpokenNotificationUTLServiceConstants.LanguageType].ToString();
        }

        /// <inheritdoc cref="ISpokenNotificationUtlService.SetLanguageAsync"/>
        public async Task<bool> SetLanguageAsync(MediumConnectionSession mediumConnection, StrictSide side, string language)
        {
            // The language string is sent as given, without any check against the supported
            // languages.
            var parameter = new Dictionary<string, object>() { { SpokenNotificationUTLServiceConstants.LanguageType, language } };

            var result = await this.mfDServiceManager.ExecuteMethodAsync(
                    MfDServiceFeatureContext.SpokenNotifications,
                    SpokenNotificationUTLServiceConstants.SetLanguageSelection,
                    mediumConnection,
                    side,
                    this.serviceCallbacks,
                    parameter).ConfigureAwait(false);

            // The result's Output is not inspected; any non-null result counts as success.
            if (result == null)
            {
                return false;
            }

            return true;
        }

        /// <inheritdoc cref="ISpokenNotificationUtlService.GetConfigurationAsync"/>
        public async Task<SpokenNotificationSettingsData> GetConfigurationAsync(MediumConnectionSession mediumConnection, StrictSide side)
        {
            var result = await this.mfDServiceManager.ExecuteMethodAsync(MfDServiceFeatureContext.SpokenNotifications,
                    SpokenNotificationUTLServiceConstants.GetConfiguration, mediumConnection, side, this.serviceCallbacks).ConfigureAwait(false);

            if (result == null)
            {
                return null;
            }

            // The enabled flag is cast straight to bool, so the service must store a boolean under
            // that key; the level, by contrast, is turned into a string whatever its type.
            return new SpokenNotificationSettingsData
            {
                OffsetLevel = result.Output[SpokenNotificationUTLServiceConstants.LevelType].ToString(),
                IsSpokenEnabled = (bool)result.Output[SpokenNotificationUTLServiceConstants.SpokenEnabledType],
            };
        }

        /// <inheritdoc cref="ISpokenNotificationUtlService.SetConfigurationAsync"/>
        public async Task<bool> SetConfigurationAsync(MediumConnectionSession mediumConnection, StrictSide side,
            SpokenNotificationSettingsData spokenNotificationSettings)
        {
            // Uses the same two keys that GetConfigurationAsync reads, so a configuration just
            // read can be written back unchanged.
            var parameter = new Dictionary<string, object>() {
                { SpokenNotificationUTLServiceConstants.LevelType, spokenNotificationSettings.OffsetLevel },
                { SpokenNotificationUTLServiceConstants.SpokenEnabledType, spokenNotificationSettings.IsSpokenEnabled }
            };

            var result = await this.mfDServiceManager.ExecuteMethodAsync(
                    MfDServiceFeatureContext.SpokenNotifications,
                    SpokenNotificationUTLServiceConstants.SetConfiguration,
                    mediumConnection,
                    side,
                    this.serviceCallbacks,
                    parameter).ConfigureAwait(false);

            if (result == null)
            {
                return false;
            }

            return true;
        }

        /// <inheritdoc cref="ISpokenNotificationUtlService.IsSpokenNotificationAvailable"/>
        public bool IsSpokenNotificationAvailable(Version instrumentGeneration, StrictSide side)
        {
            // Example: generation 7.2 or later with the presence toggle on gives false; 7.2 or
            // later with it off gives true; 6.x gives true; 5.9 gives false.
            if (instrumentGeneration >= new Version(7, 2) && this.featureToggles.Value.IsEnabled(FeatureName.IsPresenceEnabled))
            {
                return false;
            }

            return instrumentGeneration >= new Version(6, 0);
        }

        /// <inheritdoc cref="ISpokenNotificationUtlService.StartSpokenDemo"/>
        public async Task<bool> StartSpokenDemo(MediumConnectionSession mediumConnection, StrictSide side, string notificationName)
        {
            // The notification name is sent as the single parameter that selects which
            // notification the device plays.
            var parameter = new Dictionary<string, object>() { { SpokenNotificationUTLServiceConstants.NotificationType, notificationName } };

            var result = await this.mfDServiceManager.ExecuteMethodAsync(
                    MfDServiceFeatureContext.SpokenNotifications,
                    SpokenNotificationUTLServiceConstants.StartDemo,
                    mediumConnection,
                    side,
                    this.serviceCallbacks,
                    parameter).ConfigureAwait(false);

            // As with the setters, success only means the service returned a result.
            return result != null;
        }
    }
}
