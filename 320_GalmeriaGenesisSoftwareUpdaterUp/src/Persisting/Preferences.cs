/*
 * Holds the updater's user settings and bookkeeping timestamps in a mutable class that
 * XmlSerializer can read and write under a Preferences root element. Every property is a plain
 * get/set over a field or auto-property, with no validation. XmlSerializer builds instances
 * through the public parameterless constructor, so its defaults apply first and any values found
 * in the XML then overwrite them.
 */
using System;
using System.Xml.Serialization;
using Galmeria.Genesis.SoftwareUpdater.UpdateController;

namespace Galmeria.Genesis.SoftwareUpdater.UpdateController.Persisting
{
	[XmlRoot("Preferences")]
	public class Preferences
	{
		private AutomaticUpdateInterval automaticUpdateCheckInterval;
		private DateTime lastUpdateCheck;
		private DateTime lastInstallationReminder;
		private DateTime lastRecurringDownloadCheck;
		private DateTime updateDownloadDate;
		private bool automaticDownloadEnabled;
		private bool automaticInstallEnabled;
		private Guid clientID;
		private bool windowsStartupEnabled;
		private string version;

		/// <summary>
		/// Members not assigned here keep CLR defaults: timestamps at DateTime.MinValue,
		/// AutomaticDownloadEnabled false and Version null.
		/// </summary>
		public Preferences()
		{
			// Each construction gets a new Guid; after deserialization it survives only if the XML
			// has no ClientID element.
			this.clientID = Guid.NewGuid();
			this.automaticUpdateCheckInterval = AutomaticUpdateInterval.Weekly;
			this.automaticInstallEnabled = true;
			this.windowsStartupEnabled = true;
			// Local time, so a new instance counts as just checked instead of starting at
			// DateTime.MinValue.
			this.lastUpdateCheck = DateTime.Now;
		}

		public string Version
		{
			get
			{
				return this.version;
			}
			set
			{
				this.version = value;
			}
		}

		public Guid ClientID
		{
			get
			{
				return this.clientID;
			}
			set
			{
				this.clientID = value;
			}
		}

		public DateTime LastUpdateCheck
		{
			get
			{
				return this.lastUpdateCheck;
			}
			set
			{
				this.lastUpdateCheck = value;
			}
		}

		public DateTime LastInstallationReminder
		{
			get { return lastInstallationReminder; }
			set { lastInstallationReminder = value; }
		}

		public DateTime LastRecurringDownloadCheck
		{
			get { return lastRecurringDownloadCheck; }
			set { lastRecurringDownloadCheck = value; }
		}

		public DateTime UpdateDownloadDate
		{
			get
			{
				return this.updateDownloadDate;
			}
			set
			{
				this.updateDownloadDate = value;
			}
		}

		public DateTime LastInstallAttempt { get; set; }

		public DateTime LastSuccessfulInstall { get; set; }

		public AutomaticUpdateInterval AutomaticUpdateCheckInterval
		{
			get
			{
				return this.automaticUpdateCheckInterval;
			}
			set
			{
				this.automaticUpdateCheckInterval = value;
			}
		}

		public bool AutomaticDownloadEnabled
		{
			get
			{
				return this.automaticDownloadEnabled;
			}
			set
			{
				this.automaticDownloadEnabled = value;
			}
		}

		public bool AutomaticInstallEnabled
		{
			get
			{
				return this.automaticInstallEnabled;
			}
			set
			{
				this.automaticInstallEnabled = value;
			}
		}

		public bool WindowsStartupEnabled
		{
			get
			{
				return this.windowsStartupEnabled;
			}
			set
			{
				this.windowsStartupEnabled = value;
			}
		}

		/// <summary>
		/// Like the other auto-properties, both snooze times stay DateTime.MinValue until assigned.
		/// </summary>
		public DateTime SnoozeUpdate { get; set; }

		public DateTime SnoozeInstall { get; set; }
	}
}
