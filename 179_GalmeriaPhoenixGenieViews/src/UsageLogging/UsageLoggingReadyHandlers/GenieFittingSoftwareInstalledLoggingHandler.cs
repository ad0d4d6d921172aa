/*
 * Provides the Genie variant of the handler that logs which fitting software version is installed,
 * exported as a singleton under ILogEventsOnUsageLoggingReady. All four lazy dependencies go
 * unchanged to the base class. The only customization is the preference location where the last
 * logged installed version is kept.
 */
using System;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Preferences;
using Galmeria.Phoenix.CommonUI.Shell;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.CommonUI.Support.Fitting.UsageLogging;
using Galmeria.Phoenix.CommonUI.Support.Fitting.UsageLogging.UsageLoggingReadyHandlers;
using Galmeria.Phoenix.CommonUI.Support.RemoteAssistance.WebViewAvailability;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.GenieViews.UsageLogging.UsageLoggingReadyHandlers
{
    [Export(typeof(ILogEventsOnUsageLoggingReady), IsSingleton = true)]
    public class GenieFittingSoftwareInstalledLoggingHandler : FittingSoftwareInstalledLoggingHandler
    {
        [ImportingConstructor]
        public GenieFittingSoftwareInstalledLoggingHandler(
            Lazy<IPhoenixVersion> phoenixVersion,
            Lazy<IAppConfiguration> appConfiguration,
            Lazy<IPreferenceManager> preferenceManager,
            Lazy<IWebViewAvailabilityChecker> webViewAvailabilityChecker)
                : base(phoenixVersion, appConfiguration, preferenceManager, webViewAvailabilityChecker)
        {
        }

        protected override PreferencePath LastLoggedInstalledVersionPreferencePath
        {
            get
            {
                // Each read builds a new PreferencePath in the ActivityLogging category under
                // LastLoggedInstalledVersion; changing either value points the base at a different
                // stored preference.
                return new PreferencePath
                {
                    Category = "ActivityLogging",
                    Element = "LastLoggedInstalledVersion"
                };
            }
        }
    }
}
