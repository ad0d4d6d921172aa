/*
 * Simulates two program starts against the same UserPreferences.xml beside the assembly. The first
 * persister saves three local-machine values and commits them to the file. A fresh persister then
 * reads them back. The communication-medium cleaner removes the stored selected medium, while the
 * preferred medium and the grid level survive.
 */
using System.IO;
using System.Xml.Serialization;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Preferences;

namespace Phoenix.UI.Tests;

/// <summary>
/// The preferences job on the local machine (172): the persister saves a preference to the local-machine storage,
/// commit writes UserPreferences.xml, and at the next start a new persister reads it back; the communication-medium
/// cleaner drops a selected medium that is no longer supported while reading.
/// </summary>
public class PreferencesTests
{
    /// <summary>
    /// The medium is stored as an XML attribute. Each persister registers this type before it saves
    /// or loads it.
    /// </summary>
    public class MediumChoice
    {
        [XmlAttribute]
        public string Medium { get; set; }
    }

    /// <summary>
    /// Builds a fresh storage and persister each call, as a program start would, with no
    /// factory-defaults providers.
    /// </summary>
    private static (PreferencePersister Persister, LocalMachinePreferenceStorage Storage) Start()
    {
        var storage = new LocalMachinePreferenceStorage(new PreferenceFileSystem(), new ILocalPreferenceCleaner[] { new CommunicationMediumPreferenceCleaner() });
        var defaults = new PreferenceFactoryDefaultsManager(new Lazy<IPreferenceFactoryDefaultsProvider>[0], null);
        var persister = new PreferencePersister(new[] { new Lazy<IPreferenceStorage>(() => storage) }, new Lazy<IPreferenceFactoryDefaultsManager>(() => defaults));
        persister.RegisterType(typeof(MediumChoice));
        return (persister, storage);
    }

    [Fact]
    public void Local_machine_preferences_survive_a_restart_and_obsolete_mediums_are_dropped()
    {
        // The file is deleted first so a value left by an earlier run can't satisfy the
        // assertions.
        var file = Path.Combine(Path.GetDirectoryName(typeof(LocalMachinePreferenceStorage).Assembly.Location), "UserPreferences.xml");
        File.Delete(file);
        var gridLevel = new PreferencePath { Category = "FittingGrid", Element = "Level" };
        var selectedMedium = new PreferencePath { Category = "CommunicationMedium", Element = "SelectedMedium" };
        var preferredMedium = new PreferencePath { Category = "CommunicationMedium", Element = "PreferredMedium" };

        var first = Start();
        first.Persister.SaveValue(gridLevel, 65, StorageScope.LocalMachine);
        first.Persister.SaveValue(selectedMedium, new MediumChoice { Medium = "NoahLink" }, StorageScope.LocalMachine);
        first.Persister.SaveValue(preferredMedium, new MediumChoice { Medium = "Wireless" }, StorageScope.LocalMachine);
        // Without Commit, nothing reaches the file, and the second start would find no values.
        first.Persister.Commit();

        var next = Start();
        try
        {
            Assert.Equal(65, next.Persister.LoadValue<int>(gridLevel, StorageScope.LocalMachine));
            Assert.Equal("Wireless", next.Persister.LoadValue<MediumChoice>(preferredMedium, StorageScope.LocalMachine).Medium);
            // The selected medium "NoahLink" is expected to be dropped while the file is read, so
            // the storage reports no value for it.
            Assert.False(next.Storage.TryLoadValue<MediumChoice>(selectedMedium, out _));
            // Only a local-machine storage is supplied, and saving under FittingSession scope is
            // expected to throw ArgumentException.
            Assert.Throws<ArgumentException>(() => next.Persister.SaveValue(gridLevel, 1, StorageScope.FittingSession));
        }
        finally
        {
            // Runs even when an assertion fails, so the file never carries over into another test.
            File.Delete(file);
        }
    }
}
