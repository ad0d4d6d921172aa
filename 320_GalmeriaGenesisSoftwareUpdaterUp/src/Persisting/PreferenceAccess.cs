using System;
using System.IO;
using System.Xml.Serialization;
using Galmeria.Genesis.SoftwareUpdater.Common;

namespace Galmeria.Genesis.SoftwareUpdater.UpdateController.Persisting
{
	/// <summary>
	/// Reads and writes the user's preferences in the preferences file of the updater folder.
	/// </summary>
	public static class PreferenceAccess
	{
		/// <summary>
		/// Reads the preferences; a missing file gives the default preferences.
		/// </summary>
		/// <exception cref="PreferencesException">The file exists but cannot be read.</exception>
		public static Preferences ReadPreferencesFromFile()
		{
			if (!File.Exists(Config.PreferencesFileName))
			{
				return new Preferences();
			}
			try
			{
				using (var stream = new FileStream(Config.PreferencesFileName, FileMode.Open, FileAccess.Read, FileShare.Read))
				{
					return (Preferences)new XmlSerializer(typeof(Preferences)).Deserialize(stream);
				}
			}
			catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is InvalidOperationException)
			{
				throw new PreferencesException("Failed to load preferences from file", e);
			}
		}

		/// <summary>
		/// Writes the preferences, replacing the file.
		/// </summary>
		/// <exception cref="PreferencesException">The file cannot be written.</exception>
		public static void WritePreferencesToFile(Preferences preferences)
		{
			try
			{
				Directory.CreateDirectory(Path.GetDirectoryName(Config.PreferencesFileName));
				using (var stream = new FileStream(Config.PreferencesFileName, FileMode.Create, FileAccess.Write))
				{
					new XmlSerializer(typeof(Preferences)).Serialize(stream, preferences);
				}
			}
			catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is InvalidOperationException)
			{
				throw new PreferencesException("Failed to save preferences to file", e);
			}
		}
	}
}
