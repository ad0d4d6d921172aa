using Syrora.OneApp.Lib.Storage.AppPreferences;
using Syrora.OneApp.Lib.Storage.Contracts;
using Syrora.OneApp.Lib.Storage.Contracts.AppPreferences;
using Syrora.OneApp.Lib.Storage.Contracts.Database;
using Syrora.OneApp.Lib.Storage.Contracts.IO;
using Syrora.OneApp.Lib.Storage.Contracts.RepetitiveDisconnectionsNotification;
using Syrora.OneApp.Lib.Storage.Contracts.SecureStorage;
using Syrora.OneApp.Lib.Storage.Contracts.Migration;
using Syrora.OneApp.Lib.Storage.Contracts.Migration.Version;
using Syrora.OneApp.Lib.Storage.Database;
using Syrora.OneApp.Lib.Storage.ImplementationContracts.Database;
using Syrora.OneApp.Lib.Storage.IO;
using Syrora.OneApp.Lib.Storage.Migration;
using Syrora.OneApp.Lib.Storage.Migration.Version;
#if ANDROID
using Syrora.OneApp.Lib.Storage.Migration.LegacySecureStorage;
#endif
using Syrora.OneApp.Lib.Storage.RepetitiveDisconnectionsNotification;
using Syrora.OneApp.Lib.Storage.SecureStorage;
using Syrora.OneApp.Lib.Storage.ImplementationContracts;
using DryIoc;
using IMigrationFlagManager = Syrora.OneApp.Lib.Storage.Migration.IMigrationFlagManager;

namespace Syrora.OneApp.Lib.Storage.Composition;

/// <summary>
/// Composition root for Storage module.
/// </summary>
public static class StorageComposition
{
    /// <summary>
    /// Registers the storage dependencies into the specified registrator.
    /// </summary>
    /// <param name="registrator">The registrator.</param>
    public static void Configure(IRegistrator registrator)
    {
        registrator.Register<IAppDirectorySource, AppDirectorySource>();
        // RegisterMany registers the singleton under all of its implemented interfaces, so they
        // all resolve to one instance.
        registrator.RegisterMany<VersionTrackingWrapper>(Reuse.Singleton);
        registrator.Register<IPreferencesWrapper, PreferencesWrapper>();
        RegisterSecureStorage(registrator);
        RegisterIo(registrator);
        RegisterDatabase(registrator);
        RegisterMigration(registrator);
        RegisterRepetitiveDisconnectionsNotification(registrator);
    }

    private static void RegisterSecureStorage(IRegistrator registrator)
    {
        // ISecureStorageRepository core
        registrator.Register<ISecureStorageRepository, SecureStorageRepository>(Reuse.Singleton);

        // Thread-safe decorator around the core
        registrator.Register<ISecureStorageRepository, SynchronizationSecureStorageDecorator>(
            setup: Setup.Decorator);

        // Public facade used by app code
        registrator.Register<ISecureStorageWrapper, SecureStorageWrapper>(
            Reuse.Singleton);

        registrator.Register<IRepetitiveDisconnectionsNotificationSettingsStorage, RepetitiveDisconnectionsNotificationSettingsStorage>();
    }
    

    private static void RegisterIo(IRegistrator registrator)
    {
        registrator.Register<IFileEditor, FileEditor>();
        registrator.Register<IDirectoryEditor, DirectoryEditor>();
        registrator.Register<IClipboardWrapper, ClipboardWrapper>();
        registrator.Register<IFileInfoProvider, FileInfoProvider>();
    }

    private static void RegisterDatabase(IRegistrator registrator)
    {
        // This is an open generic registration, so every closed IRepository<T> resolves to
        // KeyValueRepository<T>.
        registrator.Register(typeof(IRepository<>), typeof(KeyValueRepository<>));
        registrator
            .RegisterTableSet<KeySerializedValue<IStoreable>, KeyValueTableSetDescription>()
            .WithMigration<KeyValueTableMigrationV1V0>();

        // The provider must be a singleton and registered under all its interfaces. The connection
        // cache and initialization task live in the instance, and the app start service and the
        // connection provider have to be the same object.
        registrator.RegisterMany<SqliteConnectionProvider>(Reuse.Singleton);
        // The transaction factory holds the current transaction, so it is a singleton that all
        // callers share.
        registrator.Register<ITransactionFactory, SqliteTransactionFactory>(Reuse.Singleton);
        registrator.Register<DatabaseInitializer>(Reuse.Singleton);
        registrator.Register<IStorageSemaphore, StorageSemaphore>(Reuse.Singleton);
        registrator.Register<IAliasProvider, AliasProvider>(Reuse.Singleton);
    }

    private static void RegisterMigration(IRegistrator registrator)
    {
        registrator.RegisterMany<LegacyStorageMigrationMonitor>(Reuse.Singleton);
        registrator.Register<ILegacyVersionTracking, LegacyVersionTracking>(Reuse.Singleton);
#if ANDROID
        registrator.Register<ILegacyDataManager, LegacyDataManager>();
#endif
        registrator.Register<ILegacyStorageMigrationService, LegacyStorageMigrationService>();
        registrator.Register<IMigrationFlagManager, MigrationFlagManager>();
        registrator.Register<ISqlitePasswordMigrationWorker, SqlitePasswordMigrationWorker>();
        registrator.Register<IMauiSecureStorageDataWriter, MauiSecureStorageDataWriter>();
    }

    private static void RegisterRepetitiveDisconnectionsNotification(IRegistrator registrator)
    {
        // Both workers are registered under IMigrationWorker, so DryIoc keeps them as multiple
        // implementations of one service, resolved as a collection rather than as one service.
        registrator.Register<IMigrationWorker, RepetitiveDisconnectionsNotificationFrequencyMigrationWorker>();
        registrator.Register<IMigrationWorker, RepetitiveDisconnectionsWasShownMigrationWorker>();
    }
}
