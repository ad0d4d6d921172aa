/*
 * Usage-logging event that carries the installation media type and the WebView2 runtime version
 * found on the PC, reported as event version 1.1.0.0. Both values are set once in the constructor
 * and exposed through getter-only properties, so the event cannot change after creation.
 */
using System;
using Galmeria.Phoenix.ApplicationService.UsageLoggingService;
using Galmeria.Phoenix.DataDictionary;

namespace Galmeria.Phoenix.CommonUI.Support.Fitting.UsageLogging.Events
{
	[DataDictionary(Type = FpDataDictionaryTypes.Event, DataSensitivity = Sensitivity.none, Service = FpDataDictionaryServices.Godzilla, Purpose = "Allow to know data regarding medium (USB, DVD, the Internet, others) from which the applications has been installed", ValidFrom = "24.1")]
	[AutoListedUsageLoggingEvent]
	public class FittingSoftwareInstalledEvent : UsageLoggingEventBase
	{
		[DataDictionary(Description = "Installation media used for installing Fitting Software", ValidFrom = "24.1")]
		public string MediaType { get; }

		[DataDictionary(Description = "WebView2 version available on the PC", ValidFrom = FpDataDictionaryValidFromDates.Version_24_2)]
		public string InstalledWebView2Version { get; }

		[DataDictionary(Description = "Event version", ValidFrom = "24.1")]
		public override Version EventVersion
		{
			get { return new Version(1, 1, 0, 0); }
		}

		/// <summary>
		/// Neither argument is checked, so a null or empty media type or WebView2 version is logged
		/// exactly as given.
		/// </summary>
		public FittingSoftwareInstalledEvent(string mediaType, string installedWebView2Version)
		{
			this.InstalledWebView2Version = installedWebView2Version;
			MediaType = mediaType;
		}
	}
}
