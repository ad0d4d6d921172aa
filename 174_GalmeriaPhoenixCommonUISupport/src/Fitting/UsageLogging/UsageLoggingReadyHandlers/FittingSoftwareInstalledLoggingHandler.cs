/*
 * Logs the software-installed event once for each installed application version when usage logging
 * becomes ready. LogEvents compares the current version with the last logged version, which is
 * stored in preferences under a path each subclass supplies. On a match it returns without
 * logging. Otherwise it reads the WebView2 runtime version, builds the event through the factory
 * with the configured installation media type, and tracks it.
 */
using System;
using Galmeria.Phoenix.ApplicationService.UsageLoggingService;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.CommonUI.Preferences;
using Galmeria.Phoenix.CommonUI.Support.UsageLogging;
using Galmeria.Phoenix.CommonUI.Shell;
using Galmeria.Phoenix.CommonUI.Support.RemoteAssistance.WebViewAvailability;

namespace Galmeria.Phoenix.CommonUI.Support.Fitting.UsageLogging.UsageLoggingReadyHandlers
{
	public abstract class FittingSoftwareInstalledLoggingHandler : ILogEventsOnUsageLoggingReady
	{
		private readonly Lazy<IPhoenixVersion> phoenixVersion;
		private readonly Lazy<IAppConfiguration> appConfiguration;
		private readonly Lazy<IPreferenceManager> preferenceManager;
		private readonly Lazy<IWebViewAvailabilityChecker> webViewAvailabilityChecker;

		/// <summary>
		/// Each subclass supplies its own key, so each keeps a separate record of the last version
		/// it logged.
		/// </summary>
		protected abstract PreferencePath LastLoggedInstalledVersionPreferencePath { get; }

		public FittingSoftwareInstalledLoggingHandler(
			Lazy<IPhoenixVersion> phoenixVersion,
			Lazy<IAppConfiguration> appConfiguration,
			Lazy<IPreferenceManager> preferenceManager,
			Lazy<IWebViewAvailabilityChecker> webViewAvailabilityChecker)
		{
			this.phoenixVersion = phoenixVersion;
			this.appConfiguration = appConfiguration;
			this.preferenceManager = preferenceManager;
			this.webViewAvailabilityChecker = webViewAvailabilityChecker;
		}

		public void LogEvents(IUsageLoggingEventsFactory eventsFactory, IApplicationUsageLogging usageLogging)
		{
			string currentFittingSoftwareVersion = phoenixVersion.Value.Version;
			// On a first run the stored preference is normally unset, so it differs from the
			// current version and the event is logged; a stored value equal to the current version
			// ends the call here.
			if (preferenceManager.Value.GetPreference<string>(LastLoggedInstalledVersionPreferencePath) == currentFittingSoftwareVersion)
			{
				return;
			}

			string installedWebView2RuntimeVersion = webViewAvailabilityChecker.Value.GetVersion();
			UsageLoggingEventBase usageLogEvent = eventsFactory.CreateFittingSoftwareInstalledEvent(
				appConfiguration.Value.InstallationMediaType,
				installedWebView2RuntimeVersion);

			usageLogging.TrackEvent(usageLogEvent);
			// The version is saved only when logging is enabled, so a run with logging off does
			// not mark it as logged and the event is built and tracked again on the next start.
			if (!usageLogging.IsLoggingEnabled)
			{
				return;
			}

			preferenceManager.Value.SetPreference(LastLoggedInstalledVersionPreferencePath, currentFittingSoftwareVersion);
		}
	}
}
