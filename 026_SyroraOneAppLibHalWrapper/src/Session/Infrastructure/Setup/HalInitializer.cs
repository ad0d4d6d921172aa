#if ANDROID
using Android.Content.Res;
#endif
using Syrora.MpConfig.Core;
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Syrora.OneApp.Lib.Hal.Session.Contracts;
using Syrora.OneApp.Lib.Storage.Contracts.IO;

namespace Syrora.OneApp.Lib.Hal.Wrapper.Session.Infrastructure.Setup;

public sealed class HalInitializer : IHalInitializer
{
    private readonly IHalVersionProvider _halVersionProvider;
    private readonly IFileEditor _fileEditor;
    private readonly IDirectoryEditor _directoryEditor;
    private readonly IAppLogger _logger;
    private readonly string _configurationDataAddress;
    private readonly string _currentConfigVersionFilePath;

#if ANDROID
    private AssetManager AssetManager => Android.App.Application.Context.Assets;
#else
    private BundledAssets AssetManager => BundledAssets.Instance;
#endif

    public HalInitializer(
        IConfigurationDataAddressProvider configurationPathProvider,
        IHalVersionProvider halVersionProvider,
        IFileEditor fileEditor, IDirectoryEditor directoryEditor,
        IAppLogger<HalInitializer> logger)
    {
        _halVersionProvider = halVersionProvider;
        _fileEditor = fileEditor;
        _directoryEditor = directoryEditor;
        _logger = logger;

        _configurationDataAddress = configurationPathProvider.ConfigurationDataAddress;
        _currentConfigVersionFilePath = Path.Combine(_configurationDataAddress, "dataPreparationVersion");
    }

    /// <summary>
    /// Copies bundled sqlite3 assets into the data folder whenever the stored version differs from
    /// the current one, or a file is missing.
    /// </summary>
    public void Initialize()
    {
        // The folder must exist before the version file is read or databases are written into it.
        _directoryEditor.EnsureDirectoryCreated(_configurationDataAddress);

        string? lastSavedVersion = GetLastSavedVersion();
        string currentVersion = GetCurrentVersion();

        var databases = GetDatabases();
        foreach (var database in databases)
        {
            _logger.Debug("Trying to copy database file {database}", database);
            string destinationFilePath = GetDestinationFilePath(_configurationDataAddress, database);

            // A null last version (first run) never equals the current one, so every database is
            // copied.
            if (lastSavedVersion != currentVersion || !_fileEditor.CheckFileExists(destinationFilePath))
            {
                CopyDatabase(database, destinationFilePath);
                _logger.Debug("Copied database file {database} to {destinationFilePath}", database, destinationFilePath);
            }
        }

        // Written only after the loop, so if a copy throws, the old version stays and the next run
        // copies again.
        _fileEditor.SaveStringToFile(_currentConfigVersionFilePath, currentVersion);
    }

    private IEnumerable<string> GetDatabases()
    {
        // Lists only the asset root; with no AssetManager the result is empty and nothing is
        // copied.
        var assetNames = AssetManager?.List(string.Empty) ?? [];
        return assetNames.Where(assetName => assetName.EndsWith("sqlite3"));
    }

    private void CopyDatabase(string sourceFile, string destinationFilePath)
    {
        if (AssetManager != null)
        {
            using var input = AssetManager.Open(sourceFile);
            // File.Create overwrites an existing file, so an outdated database is fully replaced.
            using var output = File.Create(destinationFilePath);
            input.CopyTo(output);
        }
    }

    private static string GetDestinationFilePath(string destinationPath, string fileName)
    {
        // Keeps only the file name, so any folder part of the asset name is dropped in the
        // destination path.
        var soundFilePath = new FileInfo(fileName);
        return Path.Combine(destinationPath, soundFilePath.Name);
    }

    private string? GetLastSavedVersion()
    {
        if (!_fileEditor.CheckFileExists(_currentConfigVersionFilePath))
        {
            return null;
        }

        return _fileEditor.ReadStringFromFile(_currentConfigVersionFilePath);
    }

    private string GetCurrentVersion() => _halVersionProvider.GetHiConfigurationVersion();
}
